// Stand-in for the app and market version look-ups: the installed app's version name, and the version
// the store offers for it (the same one here, so no update is found).
namespace Platform
{
    public static class AppVersion
    {
        public static string Installed()
        {
            return "1.0.0";
        }

        public static string Market(string appId)
        {
            return Installed();
        }
    }
}

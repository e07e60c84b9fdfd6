// Stand-in for the app and market version look-ups: the installed app's version name, and the version
// the store offers for it (DW_MARKET_VERSION, by default the installed one, so no update is found).
using System;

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
            string market = Environment.GetEnvironmentVariable("DW_MARKET_VERSION");
            return string.IsNullOrEmpty(market) ? Installed() : market;
        }
    }
}

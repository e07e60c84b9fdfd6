// Stand-in for Unity Ads (UnityEngine.Advertisements, the legacy Show/IsReady API): supported,
// initializes at once, ready once initialized; Show prints "[Ads] ..." and the ad ends on the next
// frame with ShowResult.Finished handed to options.resultCallback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Console.WriteLine("[Ads] video ads initialized: " + gameId + (testMode ? " (test mode)" : ""));
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("[Ads] video ad shown: " + (placementId ?? "default"));
            GameObject player = new GameObject("AdsVideo");
            Object.DontDestroyOnLoad(player);
            player.AddComponent<AdsVideo>().m_options = showOptions;
        }
    }

    // Plays one ad: it ends on the frame after Show.
    internal class AdsVideo : MonoBehaviour
    {
        internal ShowOptions m_options;

        private void Update()
        {
            Console.WriteLine("[Ads] video ad finished");
            Destroy(gameObject);
            m_options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

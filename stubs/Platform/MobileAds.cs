// Stand-in for a mobile ads SDK (banner and interstitial): the banner is shown or hidden, the
// interstitial is loaded and shown once per load; each change is printed "[Ads] ...".
using System;

namespace Platform
{
    public class BannerAd
    {
        public bool IsShown { get; private set; }

        public void Show()
        {
            if (IsShown) return;
            IsShown = true;
            Console.WriteLine("[Ads] banner shown");
        }

        public void Hide()
        {
            if (!IsShown) return;
            IsShown = false;
            Console.WriteLine("[Ads] banner hidden");
        }
    }

    public class InterstitialAd
    {
        public bool IsLoaded { get; private set; }

        public void Load()
        {
            IsLoaded = true;
            Console.WriteLine("[Ads] interstitial loaded");
        }

        public void Show()
        {
            IsLoaded = false;
            Console.WriteLine("[Ads] interstitial shown");
        }
    }
}

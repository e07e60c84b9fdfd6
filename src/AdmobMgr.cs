/*
 * Mobile ads of the free build: a banner shown while a menu is open, and an interstitial that StageMgr
 * shows now and then when a menu opens. Init loads the first interstitial; each one shown loads the next.
 */
using UnityEngine;
using Platform;

public class AdmobMgr : SingletonMono<AdmobMgr>
{
    private BannerAd m_banner = new BannerAd();
    private InterstitialAd m_interstitial = new InterstitialAd();

    private bool m_isInit;

    public void Init()
    {
        if (m_isInit)
        {
            return;
        }

        m_interstitial.Load();
        m_isInit = true;
    }

    public void ShowBanner(bool show)
    {
        if (show)
        {
            m_banner.Show();
        }
        else
        {
            m_banner.Hide();
        }
    }

    public bool IsLoadedInterstitial()
    {
        return m_interstitial.IsLoaded;
    }

    public void ShowInterstitial()
    {
        m_interstitial.Show();

        // 다음 광고 미리 로드
        m_interstitial.Load();
    }
}

/*
 * Initializes Unity Ads once, shows an ad, and sends a named message to a receiver object when the
 * ad is watched to the end. Show stores the receiver and opens a busy indicator, which
 * HandleShowResult closes.
 */
using UnityEngine;
using UnityEngine.Advertisements;



public class UnityAdsMgr : SingletonMono<UnityAdsMgr>
{
    string gameId;

    GameObject m_receiver;
    string m_func = string.Empty;

    public bool enableTestMode = true;

    bool m_isInit;


    /// <summary>
    /// In the editor it returns before setting m_isInit, so it runs again on each call; on a device
    /// it is marked done even when ads are unsupported.
    /// </summary>
    public void Init()
    {
        if (m_isInit) 
        {
            return;
        }

        gameId = "YOUR_UNITY_ADS_GAME_ID";

        if (Application.isEditor) 
        {
            return;
        }

        if (Advertisement.isSupported)
        {
            // Test mode is forced off before initializing, whatever value the field held.
            enableTestMode = false;
            Advertisement.Initialize(gameId, enableTestMode);
        }

        m_isInit = true;
    }

    public void Show(GameObject receiver, string func)
    {
        m_receiver = receiver;
        m_func = func;

        // When ads are not ready it returns without opening the indicator or calling back,
        // although the receiver and func are already stored.
        if (!Advertisement.isInitialized || !Advertisement.IsReady())
        {
            return;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;

        Advertisement.Show(null, options);

        SingletonUi<GuiIndicator>.Instance.Open();
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
        // Only a finished ad calls the receiver's method; skipped and failed results only close
        // the indicator.
        case ShowResult.Finished:
            if (this.m_receiver != null && string.IsNullOrEmpty(this.m_func) == false)
            {
                this.m_receiver.SendMessage(this.m_func, SendMessageOptions.DontRequireReceiver);
            }
            break;
        case ShowResult.Skipped:
            break;
        case ShowResult.Failed:
            break;
        }

        SingletonUi<GuiIndicator>.Instance.Close();
    }
}

/*
 * Fills one shop row from a TableShop.Param and carries out its purchase. SetData picks the price
 * text and currency icon from platform, store type and language, and sets up the ad counter for
 * ad-priced rows. Update then keeps an ad row's button, ad icon and cooldown label in step with
 * the saved ad count and remaining time every frame. OnButton_Buy asks for confirmation on
 * Luby-priced rows before funcBuy runs. funcBuy then either spends Luby and grants the reward,
 * starts an ad whose completion lands in OnUnityAdsFinish, or starts a store purchase. Balances
 * and ad counters all live in the shared UserDataMgr data.
 */
using System.Numerics;
using UnityEngine;

public class GuiShop_GridItem : MonoBehaviour 
{
    [SerializeField]
    private UISprite m_sprIcon;

    [SerializeField]
    private UILabel      m_labelName;
    [SerializeField]
    private UILabel      m_labelPrice;
    [SerializeField]
    private UIButton     m_btnBuy;
    [SerializeField]
    private GameObject   m_iconLuby;
    [SerializeField]
    private GameObject   m_iconBlueStone;
    [SerializeField]
    private GameObject   m_iconCash;
    [SerializeField]
    private GameObject   m_iconCashUsd;
    [SerializeField]
    private GameObject   m_iconAds;
    [SerializeField]
    private UILabel      m_labelAdsCount;
    [SerializeField]
    private UILabel      m_labelTime;

    /// <summary>
    /// The row this item shows. It stays null until SetData runs, which is why Update checks it
    /// first.
    /// </summary>
    private TableShop.Param m_shopData;

    /// <summary>
    /// Acts only on ad-priced rows that reward Gold or Luby. The remaining cooldown time is only
    /// read here, never lowered. Once the daily count reaches its limit nothing is changed, so the
    /// disabled button left by SetData or OnUnityAdsFinish stays as it is.
    /// </summary>
    private void Update() 
    {
        if (m_shopData == null)
            return;
        
        if (m_shopData.PriceType != TableShop.EPriceType.Ads)
            return;

        if (m_shopData.Type == TableShop.ERewardType.Gold)
        {
            if (Singleton<UserDataMgr>.Instance.m_db.unityAdsCount < AppDef.UNITY_ADS_TODAY_SIZE)
            {
                // Below the daily limit, a positive cooldown disables the button and shows the
                // remaining time in place of the ad icon. When the cooldown reaches zero the
                // button and icon come back.
                if (Singleton<UserDataMgr>.Instance.m_db.unityAdsRemainTime > 0.0f)
                {
                    BtnBuyEnable(false);
                    m_iconAds.SetActive(false);
                    m_labelTime.gameObject.SetActive(true);
                    m_labelTime.text = Singleton<TimeMgr>.Instance.GetTimeString((int)Singleton<UserDataMgr>.Instance.m_db.unityAdsRemainTime);
                }
                else
                {
                    BtnBuyEnable(true);
                    m_iconAds.SetActive(true);
                    m_labelTime.gameObject.SetActive(false);
                }
            }
        }
        else if (m_shopData.Type == TableShop.ERewardType.Luby)
        {
            // Same rule as the Gold branch, using the Luby ad counter, limit and cooldown.
            if (Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyCount < AppDef.UNITY_ADS_LUBY_TODAY_SIZE)
            {
                if (Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyRemainTime > 0.0f)
                {
                    BtnBuyEnable(false);
                    m_iconAds.SetActive(false);
                    m_labelTime.gameObject.SetActive(true);
                    m_labelTime.text = Singleton<TimeMgr>.Instance.GetTimeString((int)Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyRemainTime);
                }
                else
                {
                    BtnBuyEnable(true);
                    m_iconAds.SetActive(true);
                    m_labelTime.gameObject.SetActive(false);
                }
            }
        }
    }

    public void SetData(TableShop.Param shopData)
    {
        m_shopData = shopData;
        
        m_labelName.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText(shopData.Text);

        // The price text depends on platform and store. Android and the Windows editor show Price
        // for the ONE store or a Korean language setting, and PriceUSD otherwise. iPhone shows
        // PriceIOS, and any other platform shows PriceUSD. The Cash icon choice below follows the
        // same split, so the icon matches the number shown.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (AppDef.STORE_TYPE == AppDef.EStore.ONE)
            {
                m_labelPrice.text = shopData.Price.ToString();
            }
            else
            {
                if (Singleton<UserDataMgr>.Instance.m_db.language.Equals("Korean"))
                    m_labelPrice.text = shopData.Price.ToString();
                else
                    m_labelPrice.text = shopData.PriceUSD.ToString();
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_labelPrice.text = shopData.PriceIOS.ToString();
        }
        else
        {
            m_labelPrice.text = shopData.PriceUSD.ToString();
        }

        m_sprIcon.spriteName = shopData.Icon;
        // Turns every optional element back to its default before the switch enables only what
        // this price type needs. Without this, elements left on by an earlier SetData call would
        // stay visible.
        m_labelPrice.gameObject.SetActive(true);
        m_iconLuby.SetActive(false);
        m_iconBlueStone.SetActive(false);
        m_iconCash.SetActive(false);
        m_iconCashUsd.SetActive(false);
        m_iconAds.SetActive(false);
        m_labelAdsCount.gameObject.SetActive(false);
        m_labelTime.gameObject.SetActive(false);

        switch (shopData.PriceType)
        {
            case TableShop.EPriceType.Ads:
                {
                    // Ad rows show a used/limit counter instead of a price, formatted from the
                    // shop_ads_count text with count and limit as its two arguments. For example,
                    // 2 views out of 5 passes 2 and 5.
                    m_labelPrice.gameObject.SetActive(false);
                    m_labelAdsCount.gameObject.SetActive(true);

                    if (shopData.Type == TableShop.ERewardType.Gold)
                    {
                        string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_ads_count");
                        m_labelAdsCount.text = string.Format(text, Singleton<UserDataMgr>.Instance.m_db.unityAdsCount, AppDef.UNITY_ADS_TODAY_SIZE);

                        // At the limit the button is disabled but the ad icon stays visible. Below
                        // it, the cooldown label is shown only while time remains, and Update
                        // fills in its text.
                        if (Singleton<UserDataMgr>.Instance.m_db.unityAdsCount >= AppDef.UNITY_ADS_TODAY_SIZE)
                        {
                            BtnBuyEnable(false);
                            m_iconAds.SetActive(true);
                        }
                        else
                        {
                            BtnBuyEnable(true);

                            if (Singleton<UserDataMgr>.Instance.m_db.unityAdsRemainTime > 0.0f)
                                m_labelTime.gameObject.SetActive(true);
                        }
                    }
                    else if (shopData.Type == TableShop.ERewardType.Luby)
                    {
                        string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_ads_count");
                        m_labelAdsCount.text = string.Format(text, Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyCount, AppDef.UNITY_ADS_LUBY_TODAY_SIZE);

                        if (Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyCount >= AppDef.UNITY_ADS_LUBY_TODAY_SIZE)
                        {
                            BtnBuyEnable(false);
                            m_iconAds.SetActive(true);
                        }
                        else
                        {
                            BtnBuyEnable(true);

                            if (Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyRemainTime > 0.0f)
                                m_labelTime.gameObject.SetActive(true);
                        }
                    }
                }
                break;

            // BlueStone rows show only the price label, with no currency icon.
            case TableShop.EPriceType.BlueStone:
                {
                    BtnBuyEnable(true);
                }
                break;

            case TableShop.EPriceType.Cash:
                {
                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
                    {
                        if (AppDef.STORE_TYPE == AppDef.EStore.ONE)
                        {
                            m_iconCash.SetActive(true);
                        }
                        else
                        {
                            if (Singleton<UserDataMgr>.Instance.m_db.language.Equals("Korean"))
                                m_iconCash.SetActive(true);
                            else
                                m_iconCashUsd.SetActive(true);
                        }
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        m_iconCashUsd.SetActive(true);
                    }
                    else
                    {
                        m_iconCashUsd.SetActive(true);
                    }
                    BtnBuyEnable(true);
                }
                break;

            case TableShop.EPriceType.Luby:
                {
                    m_iconLuby.SetActive(true);
                    BtnBuyEnable(true);
                }
                break;
        }
    }

    /// <summary>
    /// Sets both UIButton enabled flags, then forces the matching visual state instantly so the
    /// look changes at once instead of tweening.
    /// </summary>
    private void BtnBuyEnable(bool enable)
    {
        m_btnBuy.enabled = enable;
        m_btnBuy.isEnabled = enable;

        if (enable)
            m_btnBuy.SetState(UIButtonColor.State.Normal, true);
        else
            m_btnBuy.SetState(UIButtonColor.State.Disabled, true);
    }

    /// <summary>
    /// Luby purchases are checked against the balance and confirmed first. The message box receives
    /// this GameObject and the name funcBuy to call on OK. Other price types go straight to
    /// funcBuy.
    /// </summary>
    public void OnButton_Buy()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();

        if (m_shopData.PriceType == TableShop.EPriceType.Luby)
        {
            if (m_shopData.Price > Singleton<UserDataMgr>.Instance.m_db.userInfo.luby)
            {
                string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_not_luby");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok);
                return;
            }

            string text_confirm = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_buy_confirm");
            string text_package = SingletonMono<TableMgr>.Instance.m_tableText.GetText(m_shopData.Text);
            string text_msg = string.Format(text_confirm, text_package);
            SingletonUi<GuiMsgBox>.Instance.Open(text_msg, GuiMsgBox.EType.OkCancel, gameObject, "funcBuy");
        }
        else
        {
            funcBuy();
        }
    }

    /// <summary>
    /// Carries out a purchase. The Luby balance is checked again because this can run later from
    /// the confirmation callback, and the price is deducted only here. Ad rows return after
    /// starting the ad, and Cash rows return after starting the store purchase. So only Luby-priced
    /// rows and price types other than Ads and Cash reach the reward grant at the end.
    /// </summary>
    void funcBuy()
    {
        if (m_shopData.PriceType == TableShop.EPriceType.Luby)
        {
            if (m_shopData.Price > Singleton<UserDataMgr>.Instance.m_db.userInfo.luby)
            {
                string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_not_luby");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok);
                return;
            }

            // Deducted only after the recheck passes; the matching reward is added further down.
            Singleton<UserDataMgr>.Instance.m_db.userInfo.luby -= m_shopData.Price;
        }
        else
        {
            if (m_shopData.PriceType == TableShop.EPriceType.Ads)
            {
                // Refuses another ad once the daily limit for its reward type is reached, and
                // ignores ad rows that reward neither Gold nor Luby.
                if (m_shopData.Type == TableShop.ERewardType.Gold && Singleton<UserDataMgr>.Instance.m_db.unityAdsCount >= AppDef.UNITY_ADS_TODAY_SIZE)
                    return;
                if (m_shopData.Type == TableShop.ERewardType.Luby && Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyCount >= AppDef.UNITY_ADS_LUBY_TODAY_SIZE)
                    return;
                if (m_shopData.Type != TableShop.ERewardType.Gold && m_shopData.Type != TableShop.ERewardType.Luby)
                    return;

                // The editor has no ads, so it grants the reward at once. On devices, UnityAdsMgr
                // is given this GameObject and the callback name OnUnityAdsFinish.
                if (Application.platform == RuntimePlatform.WindowsEditor)
                    OnUnityAdsFinish();
                else
                    SingletonMono<UnityAdsMgr>.Instance.Show(gameObject, "OnUnityAdsFinish");
                return;
            }
            else if (m_shopData.PriceType == TableShop.EPriceType.Cash)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    // The product id depends on the store. The ONE store uses IapOneStore, and
                    // the other Android stores use IapAOS, the ids SamsungMgr registers. iPhone
                    // uses IapIOS or IapIOSAdv depending on FREE_VERSION. An empty id starts
                    // nothing, and no reward is granted in this method for a started purchase.
                    if (AppDef.STORE_TYPE == AppDef.EStore.SAMSUNG ||
                        AppDef.STORE_TYPE == AppDef.EStore.AMAZON)
                    {
                        if (!string.IsNullOrEmpty(m_shopData.IapAOS))
                            SingletonMono<SamsungMgr>.Instance.Purchase(m_shopData.IapAOS);
                    }
                    else if (AppDef.STORE_TYPE == AppDef.EStore.ONE)
                    {
                        if (!string.IsNullOrEmpty(m_shopData.IapOneStore))
                            SingletonMono<OneStoreIapManager>.Instance.Purchase(m_shopData.IapOneStore);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(m_shopData.IapAOS))
                            SingletonMono<SamsungMgr>.Instance.Purchase(m_shopData.IapAOS);
                    }
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (AppDef.FREE_VERSION)
                    {
                        if (!string.IsNullOrEmpty(m_shopData.IapIOS))
                            SingletonMono<SamsungMgr>.Instance.Purchase(m_shopData.IapIOS);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(m_shopData.IapIOSAdv))
                            SingletonMono<SamsungMgr>.Instance.Purchase(m_shopData.IapIOSAdv);
                    }
                }
                else if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    // In the editor the reward is applied directly without a store. Luby and
                    // BlueStone add the parsed Size, and RemoveAds sets the flag and refreshes the
                    // shop. Other reward types only show the completion message.
                    if (m_shopData.Type == TableShop.ERewardType.Luby)
                    {
                        Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += int.Parse(m_shopData.Size);
                        SingletonUi<GuiMenu>.Instance.RefreshUserData();
                    }
                    else if (m_shopData.Type == TableShop.ERewardType.BlueStone)
                    {
                        Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone += int.Parse(m_shopData.Size);
                        SingletonUi<GuiMenu>.Instance.RefreshUserData();
                    }
                    else if (m_shopData.Type == TableShop.ERewardType.RemoveAds)
                    {
                        Singleton<UserDataMgr>.Instance.m_db.removeAds = true;
                        SingletonUi<GuiShop>.Instance.Refresh();
                    }

                    string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_iap_complete");
                    SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok);
                }
                return;
            }
        }

        // Grants Size units of the reward. Gold is added as a BigInteger, while Luby and BlueStone
        // are added as ints from int.Parse, which throws FormatException if Size is not an
        // integer.
        if (m_shopData.Type == TableShop.ERewardType.Gold)
        {
            Singleton<UserDataMgr>.Instance.Gold += BigInteger.Parse(m_shopData.Size);
        }
        else if (m_shopData.Type == TableShop.ERewardType.Luby)
        {
            Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += int.Parse(m_shopData.Size);
        }
        else if (m_shopData.Type == TableShop.ERewardType.BlueStone)
        {
            Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone += int.Parse(m_shopData.Size);
        }

        string text_complete = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_iap_complete");
        SingletonUi<GuiMsgBox>.Instance.Open(text_complete, GuiMsgBox.EType.Ok);
        SingletonUi<GuiMenu>.Instance.RefreshUserData();
    }

    /// <summary>
    /// Runs after an ad has been watched. It counts the view, updates the counter label, and starts
    /// the cooldown at UNITY_ADS_WAIT_TIME, which Update displays from the next frame. Reaching the
    /// daily limit disables the button here, because Update stops changing it at that point. For
    /// example, with a limit of 5 the fifth view raises the count to 5 and leaves the button
    /// disabled.
    /// </summary>
    void OnUnityAdsFinish()
    {
        if (m_shopData.Type == TableShop.ERewardType.Gold)
        {
            Singleton<UserDataMgr>.Instance.m_db.unityAdsCount++;
            string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_ads_count");
            m_labelAdsCount.text = string.Format(text, Singleton<UserDataMgr>.Instance.m_db.unityAdsCount, AppDef.UNITY_ADS_TODAY_SIZE);
            Singleton<UserDataMgr>.Instance.m_db.unityAdsRemainTime = AppDef.UNITY_ADS_WAIT_TIME;

            if (Singleton<UserDataMgr>.Instance.m_db.unityAdsCount >= AppDef.UNITY_ADS_TODAY_SIZE)
            {
                BtnBuyEnable(false);
            }

            Singleton<UserDataMgr>.Instance.Gold += BigInteger.Parse(m_shopData.Size);
        }
        else if (m_shopData.Type == TableShop.ERewardType.Luby)
        {
            Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyCount++;
            string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_ads_count");
            m_labelAdsCount.text = string.Format(text, Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyCount, AppDef.UNITY_ADS_LUBY_TODAY_SIZE);
            Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyRemainTime = AppDef.UNITY_ADS_WAIT_TIME;

            if (Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyCount >= AppDef.UNITY_ADS_LUBY_TODAY_SIZE)
            {
                BtnBuyEnable(false);
            }

            Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += int.Parse(m_shopData.Size);
        }

        SingletonUi<GuiMenu>.Instance.RefreshUserData();

        string text_complete = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_ads_complete");
        SingletonUi<GuiMsgBox>.Instance.Open(text_complete, GuiMsgBox.EType.Ok);
    }
}

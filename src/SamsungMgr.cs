/*
 * Sets up Unity IAP with a product catalog chosen by platform and build, sends purchase requests
 * through the store controller, and turns completed purchases into in-game rewards. Init must run
 * first, and the controller and extension fields that IsInitialized, Purchase and the restore
 * methods rely on are filled in only later by the OnInitialized callback. Purchase opens a busy
 * indicator, and PurchaseComplete or OnPurchaseFailed closes it. On Android with purchase
 * verification on and the Google store type, ProcessPurchase sends the receipt's json and
 * signature to a web request instead of granting the reward itself.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Passed as the IStoreListener to UnityPurchasing.Initialize, so the store calls OnInitialized,
/// OnInitializeFailed, ProcessPurchase and OnPurchaseFailed on this single instance.
/// </summary>
public class SamsungMgr : SingletonMono<SamsungMgr>, IStoreListener
{
	/// <summary>
	/// Android product IDs, each registered with the same string as its store-specific ID, so the
	/// value given to Purchase is also the store SKU.
	/// </summary>
	public const string ITEM_1			= "item1";
	public const string ITEM_2			= "item2";
	public const string ITEM_3			= "item3";
	public const string ITEM_4			= "item4";
	public const string ITEM_5			= "item5";
	public const string ITEM_6			= "item6";

	/// <summary>
	/// iOS product IDs, registered only when AppDef.FREE_VERSION is set.
	/// </summary>
	public const string IOS_ITEM_1		= "darkwarrior.item1";
	public const string IOS_ITEM_2		= "darkwarrior.item2";
	public const string IOS_ITEM_3		= "darkwarrior.item3";
	public const string IOS_ITEM_4		= "darkwarrior.item4";
	public const string IOS_ITEM_5		= "darkwarrior.item5";
	public const string IOS_ITEM_6		= "darkwarrior.item6";

	/// <summary>
	/// iOS product IDs used when AppDef.FREE_VERSION is not set; this set has only five items, with
	/// no sixth.
	/// </summary>
	public const string IOS_ITEM_ADV_1	= "darkwarriorAdv.item1";
	public const string IOS_ITEM_ADV_2	= "darkwarriorAdv.item2";
	public const string IOS_ITEM_ADV_3	= "darkwarriorAdv.item3";
	public const string IOS_ITEM_ADV_4	= "darkwarriorAdv.item4";
	public const string IOS_ITEM_ADV_5	= "darkwarriorAdv.item5";

	private IStoreController m_StoreController;          // The Unity Purchasing system.
    private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    private IAppleExtensions m_AppleExtensions;
    private ISamsungAppsExtensions m_SamsungExtensions;
    /// <summary>
    /// Set in Init from the module's androidStore, and read by Restore to decide which extension
    /// restores transactions.
    /// </summary>
    private bool m_IsSamsungAppsStoreSelected;

    /// <summary>
    /// Builds the catalog and starts initialization, which finishes asynchronously. A call returns
    /// at once only after OnInitialized has stored the controller, because IsInitialized stays
    /// false until that callback runs.
    /// </summary>
    public void Init()
    {
        if (IsInitialized())
        {
            return;
        }

        var module = StandardPurchasingModule.Instance();
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
        var builder = ConfigurationBuilder.Instance(module);
		builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = true;

        // Every platform other than Android, the editor included, takes the Apple branch below.
        if (Application.platform == RuntimePlatform.Android)
        {
	        builder.AddProduct(ITEM_1, ProductType.Consumable, new IDs(){{ ITEM_1, GooglePlay.Name },									});
	        builder.AddProduct(ITEM_2, ProductType.Consumable, new IDs(){{ ITEM_2, GooglePlay.Name	},									});
	        builder.AddProduct(ITEM_3, ProductType.Consumable, new IDs(){{ ITEM_3, GooglePlay.Name	}, 									});
	        builder.AddProduct(ITEM_4, ProductType.Consumable, new IDs(){{ ITEM_4, GooglePlay.Name	},  									});
	        builder.AddProduct(ITEM_5, ProductType.Consumable, new IDs(){{ ITEM_5, GooglePlay.Name	},  									});
			// On Android, ITEM_1 to ITEM_5 are registered in every build, and ITEM_6 is added only
			// in the free version.
			if (AppDef.FREE_VERSION)
			{
	        	builder.AddProduct(ITEM_6, ProductType.Consumable, new IDs(){{ ITEM_6, GooglePlay.Name	},  							});
			}
        }
		else
		{
			if (AppDef.FREE_VERSION)
			{
				builder.AddProduct(IOS_ITEM_1, ProductType.Consumable, new IDs(){ { IOS_ITEM_1, AppleAppStore.Name } });
				builder.AddProduct(IOS_ITEM_2, ProductType.Consumable, new IDs(){ { IOS_ITEM_2, AppleAppStore.Name } });
				builder.AddProduct(IOS_ITEM_3, ProductType.Consumable, new IDs(){ { IOS_ITEM_3, AppleAppStore.Name } });
				builder.AddProduct(IOS_ITEM_4, ProductType.Consumable, new IDs(){ { IOS_ITEM_4, AppleAppStore.Name } });
				builder.AddProduct(IOS_ITEM_5, ProductType.Consumable, new IDs(){ { IOS_ITEM_5, AppleAppStore.Name } });
			}
			else
			{
				builder.AddProduct(IOS_ITEM_ADV_1, ProductType.Consumable, new IDs(){ { IOS_ITEM_ADV_1, AppleAppStore.Name } });
				builder.AddProduct(IOS_ITEM_ADV_2, ProductType.Consumable, new IDs(){ { IOS_ITEM_ADV_2, AppleAppStore.Name } });
				builder.AddProduct(IOS_ITEM_ADV_3, ProductType.Consumable, new IDs(){ { IOS_ITEM_ADV_3, AppleAppStore.Name } });
				builder.AddProduct(IOS_ITEM_ADV_4, ProductType.Consumable, new IDs(){ { IOS_ITEM_ADV_4, AppleAppStore.Name } });
				builder.AddProduct(IOS_ITEM_ADV_5, ProductType.Consumable, new IDs(){ { IOS_ITEM_ADV_5, AppleAppStore.Name } });
			}
        }

        // Runs after all AddProduct calls, so the sandbox data holds whichever product set was
        // chosen above.
        builder.Configure<IAmazonConfiguration>().WriteSandboxJSON(builder.products);

        m_IsSamsungAppsStoreSelected = module.androidStore == AndroidStore.SamsungApps;
        // The result comes back later through OnInitialized or OnInitializeFailed on this
        // listener.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// True only after OnInitialized has stored both references; after a failed initialization it
    /// stays false, so purchase and restore calls just log and return.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

	/// <summary>
	/// Starts a purchase for a registered SKU; the outcome arrives asynchronously in
	/// ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public void Purchase(string sku)
	{
		if (!IsInitialized())
		{
			Debug.Log("Purchase FAIL. Not initialized.");
			return;
		}


		// WithID gives null for an ID not added in Init, for example ITEM_6 on a non-free Android
		// build, and that case goes to the failure log below.
		Product product = m_StoreController.products.WithID(sku);
		if (product != null && product.availableToPurchase) 
		{
            // The indicator opened here stays up until PurchaseComplete or OnPurchaseFailed closes
            // it; the failure branch below never opens it.
            SingletonUi<GuiIndicator>.Instance.Open();
            Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));            
			m_StoreController.InitiatePurchase(product);
		}
		else
		{	
			Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
		}
	}


    /// <summary>
    /// Restores through the Apple extension only on iPhone and macOS players; on every other
    /// platform it just logs.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

        	var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback only logs the result; the store hands the restored transactions
            // themselves to ProcessPurchase.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// Picks the restore extension from the store recorded in Init: the Samsung one when Samsung
    /// Apps was selected, otherwise the Apple one cached in OnInitialized.
    /// </summary>
    public void Restore()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		if (m_IsSamsungAppsStoreSelected)
		{
			m_SamsungExtensions.RestoreTransactions(OnTransactionsRestored);
		}
		else
		{
			m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
		}
	}

	/// <summary>
	/// Logs the same message whether success is true or false.
	/// </summary>
	void OnTransactionsRestored (bool success)
	{
		Debug.Log("Transactions restored.");
	}

	/// <summary>
	/// Registered with the Apple extension in OnInitialized; it only logs the deferred product's
	/// ID.
	/// </summary>
	void OnDeferred(Product item)
	{
        Debug.Log("Purchase deferred: " + item.definition.id);
	}

    /// <summary>
    /// Stores the controller and extension provider, which makes IsInitialized true, then caches
    /// the Apple and Samsung extensions that Restore uses.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
		m_SamsungExtensions = extensions.GetExtension<ISamsungAppsExtensions>();

        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        Debug.Log("Available items:");
        // Logs one line per purchasable product, joining its metadata, ID and receipt fields with
        // " - ".
        foreach (var item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
				Debug.Log(string.Join(" - ", new[]
                    {
                        item.metadata.localizedTitle,
                        item.metadata.localizedDescription,
                        item.metadata.isoCurrencyCode,
                        item.metadata.localizedPrice.ToString(),
                        item.metadata.localizedPriceString,
                        item.definition.id,
						item.hasReceipt.ToString(),
						item.transactionID,
						item.receipt
                    }));
            }
        }
    }


    /// <summary>
    /// Leaves the controller fields null, so later purchase and restore calls log and return; a
    /// reason not named in the switch logs only the first message.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    /// <summary>
    /// Returns Complete on every path, so the store treats the transaction as finished even on the
    /// verification path, where PurchaseComplete is not called here.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
		// Verification runs only on Android with AppDef.VERITY_PURCHASE set; every other case
		// grants the reward at once through PurchaseComplete.
		if (Application.platform == RuntimePlatform.Android && AppDef.VERITY_PURCHASE)
		{
			if (AppDef.STORE_TYPE == AppDef.EStore.GOOGLE)
			{
				// GooglePlay
				JSONNode rec = JSON.Parse(args.purchasedProduct.receipt);
				// The receipt's Payload field holds another JSON string, so it is parsed a second
				// time before json and signature can be read.
				JSONNode inApp = JSON.Parse(rec["Payload"]);

				// These loops only log payload entries and do not change the values read below.
				for (int i = 0; i < inApp.Count; ++i)
				{
					Debug.Log(inApp[i]);
					for (int j = 0; j < inApp[i].Count; ++j)
					{
						Debug.Log(inApp[j]);
					}
				}

				string json = inApp["json"];
				string sign = inApp["signature"];

		        string sku = args.purchasedProduct.definition.id;
				// Free and paid builds send the SKU, json and signature to different verification
				// requests.
				if (AppDef.FREE_VERSION)
				{
		        	WebServer.Instance().WEB_VERITY_GOOGLE_REQ(sku, json, sign);
				}
				else
				{
		        	WebServer.Instance().WEB_VERITY_GOOGLE_ADV_REQ(sku, json, sign);
				}
			}
			else
			{
		        string sku = args.purchasedProduct.definition.id;
		        PurchaseComplete(sku);
			}
		}
		else
		{
	        string sku = args.purchasedProduct.definition.id;
	        PurchaseComplete(sku);
		}
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Grants the reward listed in the shop table for a SKU, then refreshes the UI, closes the
    /// purchase indicator and saves user data. A SKU with no shop entry grants nothing but still
    /// closes the indicator and saves.
    /// </summary>
    public void PurchaseComplete(string sku)
    {
		// stageGame is null when the current stage is not a StageGame; it gates the ad and shop
		// refresh, the menu refresh and the cloud save.
		StageGame stageGame = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;

        TableShop.Param param = SingletonMono<TableMgr>.Instance.m_tableShop.FindIap(sku);
        if (param != null)
        {
            if (param.Type == TableShop.ERewardType.Luby)
		    {
				// Size holds the amount as text, so a Size of "100" adds 100 to luby; non-numeric
				// text makes int.Parse throw before the closing and saving steps below run.
				Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += int.Parse(param.Size);

                string msg = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_iap_complete");
                SingletonUi<GuiMsgBox>.Instance.Open(msg, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
		    }
            else if (param.Type == TableShop.ERewardType.RemoveAds)
		    {
				// removeAds is set in both branches, but outside a StageGame only the flag
				// changes, with no ad hiding and no shop refresh.
				if (stageGame != null)
				{
					SingletonMono<StageMgr>.Instance.ShowAdmob(false);
					Singleton<UserDataMgr>.Instance.m_db.removeAds = true;
					SingletonUi<GuiShop>.Instance.Refresh();
				}
				else
				{
					Singleton<UserDataMgr>.Instance.m_db.removeAds = true;
				}
		    }
        }

		if (stageGame != null)
		{
			SingletonUi<GuiMenu>.Instance.RefreshUserData();
		}

        SingletonUi<GuiIndicator>.Instance.Close();
		Singleton<UserDataMgr>.Instance.Save();

		// The cloud save runs only on Android and only when a StageGame is the current stage.
		if (Application.platform == RuntimePlatform.Android && stageGame != null)
		{
			SingletonMono<AndroidPlayGameMgr>.Instance.SaveToCloud();
		}
    }

    /// <summary>
    /// Closes the indicator opened by Purchase; no reward is granted and nothing is saved.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase failed: " + product.definition.id);
        Debug.Log(failureReason);

        SingletonUi<GuiIndicator>.Instance.Close();
    }
}

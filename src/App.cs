/*
 * Persistent app controller. Awake starts TimeMgr and decides the free flag, and Start applies the
 * frame rate and screen sleep, then runs store- and platform-specific startup. Init loads user
 * data and picks a default language. Escape opens the quit dialog, and data is saved when the app
 * pauses or quits.
 */
using UnityEngine;

public class App : SingletonMono<App>
{
	void Awake()
	{
		Singleton<TimeMgr>.Instance.Init();
		// Overwrites AppDef's default of true with whether the bundle id matches the free bundle
		// name.
		if(Application.bundleIdentifier.Equals(AppDef.FREE_BUNDLE_NAME))
			AppDef.FREE_VERSION = true;
		else
			AppDef.FREE_VERSION = false;
	}
	
	public void FrameRate()
	{
		// In the Windows editor the frame rate is left unchanged.
		if(Application.platform == RuntimePlatform.WindowsEditor) return;
		
		// Option 1 gives AppDef.FRAME_RATE, 2 gives 30 and 3 gives 15; any other value falls back
		// to AppDef.FRAME_RATE.
		if(Singleton<UserDataMgr>.Instance.m_db.optionData.frameRate == 1)
			Application.targetFrameRate = AppDef.FRAME_RATE;
		else if(Singleton<UserDataMgr>.Instance.m_db.optionData.frameRate == 2)
			Application.targetFrameRate = 30;
		else if(Singleton<UserDataMgr>.Instance.m_db.optionData.frameRate == 3)
			Application.targetFrameRate = 15;
		else
			Application.targetFrameRate = AppDef.FRAME_RATE;
	}

	public void SleepMode()
	{
		Screen.sleepTimeout = Singleton<UserDataMgr>.Instance.m_db.optionData.sleepMode ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
	}
	
	void Start ()
	{
		FrameRate();
		SleepMode();
		
		if(Application.platform == RuntimePlatform.Android)
		{
			// Samsung and Amazon builds share one path, and One Store sets up its own IAP manager
			// instead of SamsungMgr.
			if(AppDef.STORE_TYPE == AppDef.EStore.SAMSUNG || AppDef.STORE_TYPE == AppDef.EStore.AMAZON)
			{
				SingletonMono<AndroidMgr>.Instance.Init();
				SingletonMono<AndroidMgr>.Instance.VersionReq();
				SingletonMono<SamsungMgr>.Instance.Init();
			}
			else if(AppDef.STORE_TYPE == AppDef.EStore.ONE)
			{
				SingletonMono<AndroidMgr>.Instance.Init();
				SingletonMono<AndroidMgr>.Instance.VersionReq();
				
				SingletonMono<OneStoreIapManager>.Instance.Init();
			}
			else
			{
				// Google builds also initialize SamsungMgr first and additionally request the
				// market version.
				SingletonMono<SamsungMgr>.Instance.Init();
				SingletonMono<AndroidMgr>.Instance.Init();
				SingletonMono<AndroidMgr>.Instance.VersionReq();
				
				SingletonMono<AndroidMgr>.Instance.MarketVersionReq();
			}
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			SingletonMono<SamsungMgr>.Instance.Init();
			SingletonMono<IOSMgr>.Instance.VersionName();
			SingletonMono<IOSMgr>.Instance.CheckUpdate();
		}
	}

	public void Init()
	{
		Func.SecurityInit();

		Singleton<UserDataMgr>.Instance.Load();
		
		// A language is chosen only when none is saved; Japanese maps to "Japan", and anything
		// other than Korean or Japanese maps to "English".
		if(string.IsNullOrEmpty(Singleton<UserDataMgr>.Instance.m_db.language))
		{
			switch(Application.systemLanguage)
			{
			case SystemLanguage.Korean:
				Singleton<UserDataMgr>.Instance.m_db.language = "Korean";
				break;
			case SystemLanguage.Japanese:
				Singleton<UserDataMgr>.Instance.m_db.language = "Japan";
				break;
			case SystemLanguage.English:
				Singleton<UserDataMgr>.Instance.m_db.language = "English";
				break;
			default:
				Singleton<UserDataMgr>.Instance.m_db.language = "English";
				break;
			}
		}
	}

	void Update () 
	{
		// The IsOpen check keeps repeated Escape presses from opening the dialog again.
		if(Input.GetKeyDown(KeyCode.Escape) && !SingletonUi<GuiAppQuit>.Instance.IsOpen())
		{
			SingletonUi<GuiAppQuit>.Instance.Open();
		}
	}

	void OnApplicationPause(bool pause) 
	{
		// Saves only on entering pause, not on resume.
		if(pause)
		{
			Singleton<UserDataMgr>.Instance.Save();
		}
	}

	void OnApplicationQuit() 
	{
		Singleton<UserDataMgr>.Instance.Save();
	}
}

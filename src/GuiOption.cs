/*
 * Options panel. When opened it syncs its toggles from the saved option data, and it writes each
 * change back to that data before asking SoundMgr, App or GuiMgr to apply it. Refresh rebuilds the
 * on/off labels from the text table and is also called by GuiMgr.ChangeLanguage. The review, page
 * and bug-report buttons open external links chosen by platform, store type and FREE_VERSION.
 * Cloud load goes through a GuiMsgBox confirmation that calls back into this object.
 */
using UnityEngine;

public class GuiOption : SingletonUi<GuiOption>
{
	[SerializeField]
	UILabel m_labelVersion;

	[SerializeField]
	UIToggle m_toggleBgm;

	[SerializeField]
	UIToggle m_toggleSfx;

	[SerializeField]
	UILabel m_labelBgm;

	[SerializeField]
	UILabel m_labelSfx;

	[SerializeField]
	UILabel m_labelSleepMode;

	[SerializeField]
	UILabel m_labelBurnInSafe;

	[SerializeField]
	GameObject m_btnDataSave;

	[SerializeField]
	GameObject m_btnReview;

	[SerializeField]
	UIToggle m_toggleFrameHigh;

	[SerializeField]
	UIToggle m_toggleFrameMiddle;

	[SerializeField]
	UIToggle m_toggleFrameLow;

	[SerializeField]
	UIToggle m_toggleKorean;

	[SerializeField]
	UIToggle m_toggleEnglish;

	[SerializeField]
	UIToggle m_toggleJapan;

	/// <summary>
	/// The burn-in state lives only in this field, not in the saved options, so it starts off each
	/// time this instance is created.
	/// </summary>
	bool m_burnInSafe = false;

	public override void Open()
	{
		base.Open();
		SingletonMono<StageMgr>.Instance.ShowMenu(true);

		m_toggleBgm.value = Singleton<UserDataMgr>.Instance.m_db.optionData.bgmOn;
		m_toggleSfx.value = Singleton<UserDataMgr>.Instance.m_db.optionData.sfxOn;

		string str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("option_version");
		m_labelVersion.text = string.Format(str, Singleton<UserDataMgr>.Instance.m_version);

		// Platform and store type decide which buttons stay. Some Android store types lose both
		// the data save and review buttons, one loses only review, and iOS loses data save.
		if (Application.platform == RuntimePlatform.Android)
		{
			if (AppDef.STORE_TYPE == AppDef.EStore.SAMSUNG || AppDef.STORE_TYPE == AppDef.EStore.AMAZON)
			{
				m_btnDataSave.SetActive(false);
				m_btnReview.SetActive(false);
			}
			else if (AppDef.STORE_TYPE == AppDef.EStore.ONE)
			{
				m_btnReview.SetActive(false);
			}
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			m_btnDataSave.SetActive(false);
		}

		//frame rate
		if (Singleton<UserDataMgr>.Instance.m_db.optionData.frameRate == 1)
		{
			m_toggleFrameHigh.value = true;
		}
		else if (Singleton<UserDataMgr>.Instance.m_db.optionData.frameRate == 2)
		{
			m_toggleFrameMiddle.value = true;
		}
		else if (Singleton<UserDataMgr>.Instance.m_db.optionData.frameRate == 3)
		{
			m_toggleFrameLow.value = true;
		}

		//language
		if (Singleton<UserDataMgr>.Instance.m_db.language.Equals("Korean"))
		{
			m_toggleKorean.value = true;
		}
		else if (Singleton<UserDataMgr>.Instance.m_db.language.Equals("English"))
		{
			m_toggleEnglish.value = true;
		}
		else if (Singleton<UserDataMgr>.Instance.m_db.language.Equals("Japan"))
		{
			m_toggleJapan.value = true;
		}
	}

	public override void Close()
	{
		base.Close();
		SingletonMono<StageMgr>.Instance.ShowMenu(false);
	}

	public void Refresh()
	{
		string str = string.Empty;

		if (Singleton<UserDataMgr>.Instance.m_db.optionData.bgmOn == true)
		{
			str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("option_bgm_on");
		}
		else
		{
			str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("option_bgm_off");
		}

		m_labelBgm.text = str;

		if (Singleton<UserDataMgr>.Instance.m_db.optionData.sfxOn == true)
		{
			str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("option_sfx_on");
		}
		else
		{
			str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("option_sfx_off");
		}

		m_labelSfx.text = str;

		if (Singleton<UserDataMgr>.Instance.m_db.optionData.sleepMode == true)
		{
			m_labelSleepMode.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("option_sleep_mode_on");
		}
		else
		{
			m_labelSleepMode.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("option_sleep_mode_off");
		}


		// Same pattern as the saved options, but driven by m_burnInSafe.
		if (m_burnInSafe == true)
		{
			m_labelBurnInSafe.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("option_burnin_safe_on");
		}
		else
		{
			m_labelBurnInSafe.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("option_burnin_safe_off");
		}
	}

	public void OnButton_Close()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		Close();
	}

	public void OnToggle_Bgm(GameObject obj)
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		// The new state is saved first, so SoundMgr reads the updated options and the labels are
		// rebuilt to match.
		UIToggle tgl = obj.GetComponent<UIToggle>();
		Singleton<UserDataMgr>.Instance.m_db.optionData.bgmOn = tgl.value;

		SingletonMono<SoundMgr>.Instance.RefreshOption();
		Refresh();
	}

	public void OnToggle_Sfx(GameObject obj)
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		UIToggle tgl = obj.GetComponent<UIToggle>();
		Singleton<UserDataMgr>.Instance.m_db.optionData.sfxOn = tgl.value;
		
		SingletonMono<SoundMgr>.Instance.RefreshOption();
		Refresh();
	}

	public void OnToggle_SleepMode(GameObject obj)
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		
		UIToggle tgl = obj.GetComponent<UIToggle>();
		Singleton<UserDataMgr>.Instance.m_db.optionData.sleepMode = tgl.value;
		
		SingletonMono<SoundMgr>.Instance.RefreshOption();
		Refresh();

		// App.SleepMode runs after the option is saved, so it sees the new value.
		SingletonMono<App>.Instance.SleepMode();
	}

	public void OnToggle_BurnInSafe(GameObject obj)
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		UIToggle tgl = obj.GetComponent<UIToggle>();
		m_burnInSafe = tgl.value;
		
		SingletonMono<SoundMgr>.Instance.RefreshOption();
		Refresh();

		// The GuiBurnInSafe panel opens or closes to follow the toggle.
		if (tgl.value == true)
		{
			SingletonUi<GuiBurnInSafe>.Instance.Open();
		}
		else
		{
			SingletonUi<GuiBurnInSafe>.Instance.Close();
		}
	}

	public void OnToggle_FrameRate(GameObject obj)
	{
		UIToggle tgl = obj.GetComponent<UIToggle>();
		// A tab group also reports the tab that turns off; only the tab turning on is handled, so
		// each switch is processed once.
		if (tgl.value == false)
		{
			return;
		}

		Singleton<GuiMgr>.Instance.Button_Sound();

		// The tab is identified by its GameObject name, so a tab not named "TabFrameHigh",
		// "TabFrameMiddle" or "TabFrameLow" leaves frameRate unchanged. App.FrameRate then applies
		// the stored value.
		if (tgl.name.Equals("TabFrameHigh"))
		{
			Singleton<UserDataMgr>.Instance.m_db.optionData.frameRate = 1;
		}
		else if (tgl.name.Equals("TabFrameMiddle"))
		{
			Singleton<UserDataMgr>.Instance.m_db.optionData.frameRate = 2;
		}
		else if (tgl.name.Equals("TabFrameLow"))
		{
			Singleton<UserDataMgr>.Instance.m_db.optionData.frameRate = 3;
		}

		SingletonMono<App>.Instance.FrameRate();
		Refresh();
	}

	public void OnButton_Review()
	{
		// The link depends on platform, store type and FREE_VERSION; any other store type or
		// platform does nothing.
		if (Application.platform == RuntimePlatform.Android)
		{
			if (AppDef.STORE_TYPE == AppDef.EStore.GOOGLE)
			{
				if (AppDef.FREE_VERSION == true)
				{
					Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.darkwarrior");
				}
				else
				{
					Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.darkwarriorAdv");
				}
			}
			else if (AppDef.STORE_TYPE == AppDef.EStore.ONE)
			{
				Application.OpenURL("http://m.onestore.co.kr/mobilepoc/apps/appsDetail.omp?prodId=ONESTORE_PRODUCT_ID");
			}
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (AppDef.FREE_VERSION == true)
			{
				Application.OpenURL("https://itunes.apple.com/app/darkwarrior/idAPPSTORE_FREE_APP_ID");
			}
			else
			{
				Application.OpenURL("https://itunes.apple.com/app/darkwarrior/idAPPSTORE_PAID_APP_ID");
			}
		}
	}

	public void OnButton_Facebook()
	{
		Application.OpenURL("https://www.facebook.com/example-game-page/");
	}

	public void OnButton_BugReport()
	{
		Application.OpenURL(string.Format("mailto:support@darkwarrior.example?subject=[DarkWarrior]BugReport&body="));
	}

	public void OnButton_Load()
	{
		string str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("option_load_confirm");
		// OK on the confirmation sends "funcLoad" to this GameObject; the empty cancel name means
		// Cancel only closes the box.
		SingletonUi<GuiMsgBox>.Instance.Open(str, GuiMsgBox.EType.OkCancel, gameObject, "funcLoad", string.Empty);
	}

	public void OnButton_Save()
	{
		// Saving runs at once with no confirmation.
		funcSave();
	}

	void funcLoad()
	{
		// Cloud load and save run only on Android; on other platforms these methods do nothing.
		if (Application.platform == RuntimePlatform.Android)
		{
			SingletonMono<AndroidPlayGameMgr>.Instance.LoadFromCloud();
		}
	}

	void funcSave()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			SingletonMono<AndroidPlayGameMgr>.Instance.SaveToCloud();
		}
	}

	public void OnToggle_Language(GameObject obj)
	{
		UIToggle tgl = obj.GetComponent<UIToggle>();
		if (tgl.value == false)
		{
			return;
		}

		if (tgl.name.Equals("TabKorean"))
		{
			Singleton<UserDataMgr>.Instance.m_db.language = "Korean";
		}
		else if (tgl.name.Equals("TabEnglish"))
		{
			Singleton<UserDataMgr>.Instance.m_db.language = "English";
		}
		else if (tgl.name.Equals("TabJapan"))
		{
			Singleton<UserDataMgr>.Instance.m_db.language = "Japan";
		}
		
		// After the new language is stored, ChangeLanguage relocalizes every screen, including
		// this panel's Refresh.
		Singleton<GuiMgr>.Instance.ChangeLanguage();
	}
}

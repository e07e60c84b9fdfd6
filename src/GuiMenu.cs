/*
 * Drives the main in-game menu. It writes the player's level, experience bar, currencies, floor
 * and kill progress from the shared user data and tables, switches the controls between dungeon
 * and boss modes, and opens the other panels from its buttons. Other screens call its Refresh
 * methods after they change data: mission rewards call RefreshUserData, and language changes call
 * RefreshFloor and RefreshBtn. Every button handler plays the shared click sound before it acts.
 * Two position tweens slide the menu and its toggle, and the hide and show buttons swap so that
 * only one is active at a time.
 */
using UnityEngine;

public class GuiMenu : SingletonUi<GuiMenu>
{
	[SerializeField]
	UILabel m_labelLevel;

	[SerializeField]
	UISprite m_labelExpProgress;

	[SerializeField]
	UILabel m_labelGold;

	[SerializeField]
	UILabel m_labelBlueStone;

	[SerializeField]
	UILabel m_labelKey;

	[SerializeField]
	UILabel m_labelLuby;

	[SerializeField]
	UILabel m_labelFloor;

	[SerializeField]
	UILabel m_labelMonsterCount;

	[SerializeField]
	UISprite m_labelMonsterProgress;

	[SerializeField]
	GameObject m_missionNew;

	[SerializeField]
	GameObject m_btnRanking;

	[SerializeField]
	GameObject m_btnNaver;

	[SerializeField]
	GameObject m_btnCoupon;

	[SerializeField]
	TweenPosition m_tweenMenu;

	[SerializeField]
	TweenPosition m_tweenMenuToggle;

	[SerializeField]
	GameObject m_btnMenuHide;

	[SerializeField]
	GameObject m_btnMenuShow;

	[SerializeField]
	GameObject m_btnAutoAttack;

	[SerializeField]
	GameObject m_btnAutoSkill;

	[SerializeField]
	GameObject m_uiBossTime;

	[SerializeField]
	UILabel m_labelBossTime;

	// Use this for initialization
	void Awake()
	{
		// Both tweens start disabled so NGUI does not play them on load; they run only when a hide
		// or show button turns them on.
		m_tweenMenu.enabled = false;
		m_tweenMenuToggle.enabled = false;
	}

	void Start()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// On Android builds for the store types checked here, the ranking button is hidden;
			// every other platform and store keeps it.
			if (AppDef.STORE_TYPE == AppDef.EStore.SAMSUNG || AppDef.STORE_TYPE == AppDef.EStore.AMAZON)
			{
				m_btnRanking.SetActive(false);
			}	
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void RefreshUserData()
	{
		m_labelLevel.text = Singleton<UserDataMgr>.Instance.m_db.userInfo.level.ToString();

		// The bar's fill is current experience over the amount needed for the next level. For
		// example, 50 of 200 gives 0.25.
		float fExpPercent = (float)Singleton<UserDataMgr>.Instance.m_db.userInfo.exp / (float)Func.GetLevelUpExp();
		m_labelExpProgress.fillAmount = fExpPercent;

		// Gold goes through Func.ConvertGold as a string, while the other currencies show their
		// raw numbers.
		m_labelGold.text = Func.ConvertGold(Singleton<UserDataMgr>.Instance.Gold.ToString());
		m_labelBlueStone.text = Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone.ToString();
		m_labelKey.text = Singleton<UserDataMgr>.Instance.m_db.userInfo.key.ToString();

		m_labelLuby.text = Singleton<UserDataMgr>.Instance.m_db.userInfo.luby.ToString();
	}

	public void RefreshFloor()
	{
		// The text table entry is a format string whose {0} receives the current floor, so the
		// label follows the active language.
		string str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("menu_floor");
		m_labelFloor.text = string.Format(str, Singleton<UserDataMgr>.Instance.GetDungeonData().floor);

		int nKillMonster = Singleton<UserDataMgr>.Instance.GetDungeonData().killMonster;
		// The kill target comes from the first row of the game table and becomes 5 on a boss floor
		// of a StageGame. For example, 3 kills of 10 shows "3/10" and a 0.3 fill.
		int nMaxMonster = SingletonMono<TableMgr>.Instance.m_tableGame.m_list[0].MonsterSize;
		StageGame stage = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;
		if (stage != null)
		{
			if (stage.IsBossFloor())
				nMaxMonster = 5;
		}

		m_labelMonsterCount.text = string.Format("{0}/{1}", nKillMonster, nMaxMonster);

		m_labelMonsterProgress.fillAmount = (float)nKillMonster / (float)nMaxMonster;
	}

	public void RefreshBtn()
	{
		// The coupon button shows only when the saved language is exactly "Korean";
		// GuiMgr.ChangeLanguage calls this again after a switch.
		if (Singleton<UserDataMgr>.Instance.m_db.language.Equals("Korean"))
		{
			m_btnCoupon.SetActive(true);
		}
		else
		{
			m_btnCoupon.SetActive(false);
		}
	}

	public void RefreshMode()
	{
		EStageMode mode = SingletonMono<StageMgr>.Instance.StageMode;
		switch (mode)
		{
			case EStageMode.Normal:
				m_btnAutoAttack.SetActive(true);
				m_btnAutoSkill.SetActive(true);
				m_uiBossTime.SetActive(false);
				break;

			// Boss mode hides the auto buttons, shows the timer, blanks the floor and count labels
			// and fills the bar. SetBossScore must run last because it reuses the floor label for
			// the score.
			case EStageMode.Boss:
				m_btnAutoAttack.SetActive(false);
				m_btnAutoSkill.SetActive(false);
				m_uiBossTime.SetActive(true);

				m_labelFloor.text = string.Empty;
				m_labelMonsterCount.text = string.Empty;
				m_labelMonsterProgress.fillAmount = 1.0f;
				SetBossScore(0);
				break;
		}
	}

	public void SetBossTime(float time)
	{
		// The int cast drops fractions of a second before formatting.
		m_labelBossTime.text = Singleton<TimeMgr>.Instance.GetTimeString((int)time);
	}

	public void SetBossScore(int score)
	{
		// This writes into the floor label, so RefreshFloor and this method overwrite each other's
		// text.
		m_labelFloor.text = string.Format("score: {0}", score);
	}

	public void NewActive(bool active)
	{
		// GuiMission_GridMission updates this mark after a reward is claimed.
		m_missionNew.SetActive(active);
	}

	public void OnButton_Skill()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		SingletonUi<GuiSkill>.Instance.Open();
	}

	public void OnButton_Item()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		SingletonUi<GuiItem>.Instance.Open();
	}

	public void OnButton_Stat()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		SingletonUi<GuiStat>.Instance.Open();
	}

	public void OnButton_Option()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonUi<GuiOption>.Instance.Open();
	}

	public void OnButton_Rebirth()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		SingletonUi<GuiRebirth>.Instance.Open();
	}

	public void OnButton_Shop()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		
		SingletonUi<GuiShop>.Instance.Open();
	}

	public void OnButton_Mission()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		
		SingletonUi<GuiMission>.Instance.Open();
	}

	public void OnButton_Costume()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		
		SingletonUi<GuiCostume>.Instance.Open();
	}

	public void OnButton_Help()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		SingletonUi<GuiHelp>.Instance.Open();
	}

	public void OnButton_Ranking()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		if (Application.platform == RuntimePlatform.Android)
		{
			SingletonMono<AndroidPlayGameMgr>.Instance.ShowLeaderboard();
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			SingletonMono<IOSMgr>.Instance.ShowLeaderboard();
		}
	}

	public void OnButton_Naver()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		Application.OpenURL("http://cafe.naver.com/example-cafe");
	}

	public void OnButton_Coupon()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonUi<GuiCoupon>.Instance.Open();
	}

	public void OnButton_Monster()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonUi<GuiPet>.Instance.Open();
	}

	public void OnButton_Weapon()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonUi<GuiWeapon>.Instance.Open();
	}

	public void OnButton_Hero()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		// The panel is opened before SetData gives it the hero table row for the hero index saved
		// in the user data.
		SingletonUi<GuiPlayerInfo>.Instance.Open();
		int nHeroIndex = Singleton<UserDataMgr>.Instance.m_db.heroIndex;
		TableHero.Param info = SingletonMono<TableMgr>.Instance.m_tableHero.Find(nHeroIndex);

		SingletonUi<GuiPlayerInfo>.Instance.SetData(info);
	}

	public void OnButton_Box()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonUi<GuiBox>.Instance.Open();
	}
	
	public void OnButton_Dungeon()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonUi<GuiDungeon>.Instance.Open();
	}

	public void OnButton_Boss()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonUi<GuiBoss>.Instance.Open();
	}

	public void OnButton_MenuHide()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		m_btnMenuHide.SetActive(false);
		m_btnMenuShow.SetActive(true);

		// Direction is set first because NGUI's ResetToBeginning rewinds to the start of the
		// current direction; enabling the tweener then plays it. Hide plays forward, and show
		// below plays in reverse.
		m_tweenMenu.PlayForward();
		m_tweenMenu.ResetToBeginning();
		m_tweenMenu.enabled = true;

		m_tweenMenuToggle.PlayForward();
		m_tweenMenuToggle.ResetToBeginning();
		m_tweenMenuToggle.enabled = true;
	}
	public void OnButton_MenuShow()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
                                  
		m_btnMenuHide.SetActive(true);
		m_btnMenuShow.SetActive(false);

		m_tweenMenu.PlayReverse();
		m_tweenMenu.ResetToBeginning();
		m_tweenMenu.enabled = true;

		m_tweenMenuToggle.PlayReverse();
		m_tweenMenuToggle.ResetToBeginning();
		m_tweenMenuToggle.enabled = true;
	}

	public void OnToggle_AutoAttack(GameObject obj)
	{
		UIToggle tgl = obj.GetComponent<UIToggle>();

		Singleton<GuiMgr>.Instance.Button_Sound();

		Player player = SingletonMono<UnitManager>.Instance.Player;
		if (player != null)
		{
			// IsAutoAttack is read before it is overwritten, so only a change from on to off calls
			// player.Rebirth. With no player, the toggle changes only the button.
			if (player.IsAutoAttack == true && tgl.value == false)
			{
				player.Rebirth();
			}

			player.IsAutoAttack = tgl.value;
		}
	}

	public void OnToggle_AutoSkill(GameObject obj)
	{
		UIToggle tgl = obj.GetComponent<UIToggle>();
		
		Singleton<GuiMgr>.Instance.Button_Sound();
		
		Player player = SingletonMono<UnitManager>.Instance.Player;
		if (player != null)
		{
			// Auto skill is copied straight from the toggle with no other effect.
			player.IsAutoSkill = tgl.value;
		}
	}
}

// The menu and its screens (equipment, skills, stats, hero info, missions, help and tips, costume
// and box, options, ranking) through host commands, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact boots a fresh game through the base class, drives the panels with host commands such
/// as press, toggle, wait, show, key and quit, and checks both the labels shown and the database
/// fields those commands change.
/// </summary>
public class MenuTests : GameTest
{
	// Every label of a panel, open or closed.
	static string Labels(Component panel) => string.Join("|", panel.GetComponentsInChildren<UILabel>(true).Select(l => l.text));

	/// <summary>
	/// Reads the sound manager's private map from a name to its source; an unknown name throws
	/// KeyNotFoundException.
	/// </summary>
	static AudioSource Sound(string name) => Field<Dictionary<string, AudioSource>>(SingletonMono<SoundMgr>.Instance, "m_sourceMap")[name];

	/// <summary>
	/// The first label under the tip panel, which holds the tip shown at that moment.
	/// </summary>
	static string Tip() => SingletonUi<GuiTip>.Instance.GetComponentInChildren<UILabel>().text;

	[Fact]
	public void MenuShowsTheHeroSlidesAndOpensEachScreen()
	{
		// These are set before EnterGame so the menu draws them when it first opens. Gold is
		// stored as a string, and 1234567 is expected to show shortened as 1.2M.
		Db.userInfo.level = 3; Db.userInfo.exp = 10; Db.userInfo.gold = "1234567";
		Db.userInfo.luby = 77; Db.userInfo.blueStone = 12; Db.userInfo.key = 3;
		Db.dungeonData.floor = 7; Db.dungeonData.killMonster = 4;
		EnterGame();
		string menu = Show("GuiMenu");
		// Level 3 with 10 exp is expected to fill a quarter of the exp bar, and 4 of 10 kills is
		// expected to fill 0.40 of the floor bar.
		foreach (string line in new[] { "m_labelLevel: 3", "m_labelExpProgress: fill 0.25", "m_labelGold: 1.2M", "m_labelLuby: 77",
			"m_labelBlueStone: 12", "m_labelKey: 3", "m_labelFloor: 7F", "m_labelMonsterCount: 4/10", "m_labelMonsterProgress: fill 0.40" })
			Assert.Contains(line, menu);

		// Hiding moves the slide part down to y -300 and shows the show button; showing moves it
		// back to y 0 and hides that button. The half second of waiting lets the slide finish.
		Transform slide = SingletonUi<GuiMenu>.Instance.transform.Find("Menu");
		GameObject show = Field<GameObject>(SingletonUi<GuiMenu>.Instance, "m_btnMenuShow");
		Run("press GuiMenu OnButton_MenuHide", "wait 0.5");
		Assert.Equal(-300f, slide.localPosition.y);
		Assert.True(show.activeSelf);
		Run("press GuiMenu OnButton_MenuShow", "wait 0.5");
		Assert.Equal(0f, slide.localPosition.y);
		Assert.False(show.activeSelf);

		// Each pair is a menu button suffix and the panel it must open. Show with an empty name
		// prints the list of open panels, and the panel is closed before the next pair so that
		// only one is open at a time.
		foreach (string pair in new[] { "Skill GuiSkill", "Item GuiItem", "Stat GuiStat", "Option GuiOption", "Rebirth GuiRebirth",
			"Shop GuiShop", "Mission GuiMission", "Costume GuiCostume", "Help GuiHelp", "Monster GuiPet",
			"Weapon GuiWeapon", "Hero GuiPlayerInfo", "Box GuiBox", "Dungeon GuiDungeon", "Boss GuiBoss" })
		{
			string[] words = pair.Split(' ');
			Run("press GuiMenu OnButton_" + words[0]);
			Assert.Contains("open: " + words[1] + Environment.NewLine, Show(""));
			Run("press " + words[1] + " Close");
		}
		// The link is not opened for real; the host prints it as an [OpenURL] line into the
		// captured output.
		Run("press GuiMenu OnButton_Naver");
		Assert.Contains("[OpenURL] http://cafe.naver.com/example-cafe", Output.ToString());
	}

	[Fact]
	public void EquipmentUpgradeChargesGoldRaisesTheLevelAndCountsMission5()
	{
		EnterGame();
		Db.userInfo.gold = "1000";
		// Two weapon upgrades from level 0 cost 150 gold together, taking 1000 down to 850.
		Run("press GuiMenu OnButton_Item", "press GuiItem OnButton_Up 0", "press GuiItem OnButton_Up 0");
		Assert.Equal("850", Db.userInfo.gold);
		Assert.Equal(2, Db.FindItemData(0).level);
		string weaponTab = Show("GuiItem");
		Assert.Contains("m_labelLevel: LV. 2/10", weaponTab);
		Assert.DoesNotContain("ScrollArmor", weaponTab);

		// Each tab shows only its own list; a row of the hidden one can't be pressed.
		Run("toggle GuiItem OnToggle_Type TabArmor on", "press GuiItem OnButton_Up 5", "press GuiItem OnButton_Up 0");
		// On the armor tab, the row 5 press raised item 100 from 0 to 1 for 50 gold. The row 0
		// press reached no weapon, so item 0 stayed at 2. The three paid upgrades give mission 5 a
		// count of 3.
		Assert.DoesNotContain("ScrollWeapon", Show("GuiItem"));
		Assert.Equal(2, Db.FindItemData(0).level);
		Assert.Equal(1, Db.FindItemData(100).level);
		Assert.Equal(3, Db.FindMissionData(5).count);
		// 850 minus the 50 for the armor level leaves 800, and the menu label follows.
		Assert.Contains("m_labelGold: 800", Show("GuiMenu"));
	}

	[Fact]
	public void SkillUpgradeChargesGoldRaisesTheLevelAndCountsMission6()
	{
		EnterGame();
		Db.userInfo.gold = "1000";
		// Two skill levels cost 600 together (1000 down to 400), and the next level is priced at
		// 600. Mission 6 counts each paid upgrade.
		Run("press GuiMenu OnButton_Skill", "press GuiSkill OnButton_Up 0", "press GuiSkill OnButton_Up 0");
		Assert.Equal("400", Db.userInfo.gold);
		Assert.Equal(2, Db.FindSkillData(1).level);
		Assert.Equal(2, Db.FindMissionData(6).count);
		string skill = Show("GuiSkill");
		Assert.Contains("m_labelLevel: LV. 2/20", skill);
		Assert.Contains("m_labelStat: +20", skill);
		Assert.Contains("m_labelPrice: 600", skill);
	}

	// The size tabs: each press buys that many levels at that many prices.
	[Fact]
	public void StatStepsOf1_25_100And1000ChargeThatManyPrices()
	{
		EnterGame();
		Db.userInfo.blueStone = 2000;
		// Stat 4 costs 5 blue stones a level whatever the step. One level costs 5 (2000 to 1995),
		// 25 levels cost 125 (to 1870) and 100 levels cost 500 (to 1370), which is 126 levels in
		// all.
		Run("press GuiMenu OnButton_Stat", "press GuiStat OnButton_Up 3");
		Assert.Equal(1995, Db.userInfo.blueStone);
		Run("toggle GuiStat OnToggle_Size TabSize_25 on");
		Assert.Contains("m_labelPrice: 125", Show("GuiStat"));
		Run("press GuiStat OnButton_Up 3");
		Assert.Equal(1870, Db.userInfo.blueStone);
		Run("toggle GuiStat OnToggle_Size TabSize_100 on", "press GuiStat OnButton_Up 3");
		Assert.Equal(1370, Db.userInfo.blueStone);
		Assert.Equal(126, Db.FindStatData(4).level);
		// A 1000 step on stat 1 costs 1000, one per level, taking 1370 down to 370.
		Run("toggle GuiStat OnToggle_Size TabSize_1000 on", "press GuiStat OnButton_Up 0");
		Assert.Equal(370, Db.userInfo.blueStone);
		Assert.Equal(1000, Db.FindStatData(1).level);
		Assert.Contains("m_labelBlueStone: 370", Show("GuiMenu"));
	}

	[Fact]
	public void UpgradeOnAShortBalanceIsRefusedAndLeavesEverythingAsItWas()
	{
		EnterGame();
		// 49 gold is one short of the first equipment level (50), and 124 blue stones is one short
		// of a 25-level step on stat 4 (125).
		Db.userInfo.gold = "49";
		Db.userInfo.blueStone = 124;
		Run("press GuiMenu OnButton_Item", "press GuiItem OnButton_Up 0");
		Assert.Contains("Not enough gold.", Show("GuiMsgBox"));
		Run("press GuiMsgBox OnButton_Ok", "press GuiItem OnButton_Close", "press GuiMenu OnButton_Skill", "press GuiSkill OnButton_Up 0");
		Assert.Contains("Not enough gold.", Show("GuiMsgBox"));
		Run("press GuiMsgBox OnButton_Ok", "press GuiSkill OnButton_Close", "press GuiMenu OnButton_Stat",
			"toggle GuiStat OnToggle_Size TabSize_25 on", "press GuiStat OnButton_Up 3");
		Assert.Contains("Not enough blue stones.", Show("GuiMsgBox"));

		Assert.Equal("49", Db.userInfo.gold);
		Assert.Equal(124, Db.userInfo.blueStone);
		Assert.Equal(0, Db.FindItemData(0).level);
		Assert.Equal(0, Db.FindSkillData(1).level);
		Assert.Equal(0, Db.FindStatData(4).level);
		// A refused upgrade creates no mission counter.
		Assert.Empty(Db.missionDataList);
	}

	// An equipment, skill or stat at its cap (or a stat step past it) is refused; an equipment at
	// its cap unlocks the next one.
	[Fact]
	public void UpgradeAtItsLevelCapIsRefused()
	{
		EnterGame();
		Db.userInfo.gold = "100000";
		Db.userInfo.blueStone = 1000;
		// These rows are added straight into the database: equipment 0 at 10, skill 1 at 20 and
		// stat 4 at 200 are at their caps, and stat 6 at 90 is where a 25-level step would pass
		// its cap.
		Db.itemDataList.Add(new ItemData { index = 0, level = 10 });
		Db.skillDataList.Add(new SkillData { index = 1, level = 20 });
		Db.statDataList.Add(new StatData { index = 4, level = 200 });
		Db.statDataList.Add(new StatData { index = 6, level = 90 });

		Run("press GuiMenu OnButton_Item", "press GuiItem OnButton_Up 0");
		Assert.Equal(10, Db.FindItemData(0).level);
		Assert.Contains("m_labelPrice: MAX", Show("GuiItem"));
		Run("press GuiItem OnButton_Close", "press GuiMenu OnButton_Skill", "press GuiSkill OnButton_Up 0",
			"press GuiSkill OnButton_Close", "press GuiMenu OnButton_Stat", "press GuiStat OnButton_Up 3",
			"toggle GuiStat OnToggle_Size TabSize_25 on", "press GuiStat OnButton_Up 5");
		Assert.Equal(20, Db.FindSkillData(1).level);
		Assert.Equal(200, Db.FindStatData(4).level);
		Assert.Equal(90, Db.FindStatData(6).level);
		Assert.Equal("100000", Db.userInfo.gold);
		Assert.Equal(1000, Db.userInfo.blueStone);
		Assert.Empty(Db.missionDataList);
		// Refusals at a cap open no message box, unlike refusals for a short balance.
		Assert.False(SingletonUi<GuiMsgBox>.Instance.IsOpen());

		// Because item 0 is at its cap, item 1 can be raised from 0 to 1.
		Run("press GuiStat OnButton_Close", "press GuiMenu OnButton_Item", "press GuiItem OnButton_Up 1");
		Assert.Equal(1, Db.FindItemData(1).level);
	}

	[Fact]
	public void HeroInfoAddsLevelStatsAndEquipmentToTheHeroRow()
	{
		EnterGame();
		Db.userInfo.level = 3;
		Db.statDataList.Add(new StatData { index = 2, level = 10 });
		Db.itemDataList.Add(new ItemData { index = 0, level = 2 });
		Db.itemDataList.Add(new ItemData { index = 100, level = 3 });
		Run("press GuiMenu OnButton_Hero");
		// Only the level, stat 2 and the two equipment rows differ from a fresh hero; the expected
		// figures combine them with the base values.
		Assert.Contains("m_labelStat: LV. 3 / HP 600 / ATK 52 / DEF 10 / Critical power 72 / Critical rate 5% / Evade rate 5% / Move speed 4 / Pet ATK +0",
			Show("GuiPlayerInfo"));
		// The info panel holds its own Player instance for the preview.
		Assert.NotNull(SingletonUi<GuiPlayerInfo>.Instance.GetComponentInChildren<Player>());
	}

	[Fact]
	public void MissionIsClaimedOnlyWhenFullAndOnlyOnce()
	{
		EnterGame();
		Db.missionDataList.Add(new MissionData { index = 4, count = 4 });
		Run("press GuiMenu OnButton_Mission");
		Assert.Contains("m_labelCount: 4 / 5", Show("GuiMission"));
		// The fourth row is mission 4. Calling its handler directly at a count of 4 of 5 adds no
		// luby.
		GuiMission_GridMission row = SingletonUi<GuiMission>.Instance.GetComponentsInChildren<GuiMission_GridMission>()[3];
		row.OnButton_Ok();
		Assert.Equal(0, Db.userInfo.luby);

		Db.FindMissionData(4).count = 5;
		// Reopening the panel redraws the row with the count of 5. Claiming row 3 pays 10 luby and
		// resets the count to 0.
		Run("press GuiMission OnButton_Close", "press GuiMenu OnButton_Mission", "press GuiMission OnButton_Ok 3");
		Assert.Equal(10, Db.userInfo.luby);
		Assert.Equal(0, Db.FindMissionData(4).count);
		Assert.Contains("m_labelLuby: 10", Show("GuiMenu"));

		// A second claim, through the host and through the held row, adds nothing.
		Run("press GuiMission OnButton_Ok 3");
		row.OnButton_Ok();
		Assert.Equal(10, Db.userInfo.luby);
	}

	[Fact]
	public void HelpOpensAndClosesAndTipsCycleThroughTheTable()
	{
		EnterGame();
		Run("press GuiMenu OnButton_Help");
		Assert.True(SingletonUi<GuiHelp>.Instance.IsOpen());
		Run("press GuiHelp OnButton_Close");
		Assert.False(SingletonUi<GuiHelp>.Instance.IsOpen());

		TableMgr table = SingletonMono<TableMgr>.Instance;
		List<string> tips = table.m_tableTip.m_list.Select(t => table.m_tableText.GetText(t.Text)).ToList();
		// This waits until the tip changes, so timing starts right at a change. The 5 extra
		// seconds then put each later check halfway between two changes.
		string tip = Tip();
		while (Tip() == tip)
			Run("wait 0.1");
		Run("wait 5");
		int first = tips.IndexOf(Tip());
		// Every 10 seconds the next tip in the table is shown, wrapping after the last one. For
		// example, with 4 tips and the first seen at index 2, the checks expect 3, 0, 1 and then
		// 2.
		for (int i = 1; i <= tips.Count; i++)
		{
			Run("wait 10");
			Assert.Equal(tips[(first + i) % tips.Count], Tip());
		}
	}

	[Fact]
	public void CostumeAndBoxOpenFromTheMenuAndClose()
	{
		EnterGame();
		Run("press GuiMenu OnButton_Costume");
		Assert.Contains("m_labelTitle: Costume", Show("GuiCostume"));
		Run("press GuiCostume OnButton_Close", "press GuiMenu OnButton_Box");
		Assert.Contains("m_labelMsg: Boxes are coming soon.", Show("GuiBox"));
		Run("press GuiBox OnButton_Close");
		Assert.False(SingletonUi<GuiCostume>.Instance.IsOpen() || SingletonUi<GuiBox>.Instance.IsOpen());
	}

	[Fact]
	public void OptionsSwitchSfxSleepAndBurnInAndOpenTheLinks()
	{
		EnterGame();
		Run("press GuiMenu OnButton_Option");
		// Sfx off sets the button sound's volume to 0. Sleep mode on hands the screen timeout back
		// to the system setting, and off keeps the screen awake. Burn-in safe opens and closes its
		// own panel.
		Assert.Contains("m_labelVersion: Version ", Show("GuiOption"));
		Run("toggle GuiOption OnToggle_Sfx ToggleSfx off", "toggle GuiOption OnToggle_SleepMode ToggleSleepMode on",
			"toggle GuiOption OnToggle_BurnInSafe ToggleBurnInSafe on");
		string option = Show("GuiOption");
		Assert.Contains("m_labelSfx: SFX OFF", option);
		Assert.Contains("m_labelSleepMode: Sleep mode ON", option);
		Assert.Contains("m_labelBurnInSafe: Burn-in safe ON", option);
		Assert.Equal(0f, Sound("UiButton").volume);
		Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
		Assert.True(SingletonUi<GuiBurnInSafe>.Instance.IsOpen());

		Run("toggle GuiOption OnToggle_SleepMode ToggleSleepMode off", "toggle GuiOption OnToggle_BurnInSafe ToggleBurnInSafe off");
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.False(SingletonUi<GuiBurnInSafe>.Instance.IsOpen());

		// The three link buttons print in this order, each on its own line.
		Run("press GuiOption OnButton_Review", "press GuiOption OnButton_Facebook", "press GuiOption OnButton_BugReport");
		string nl = Environment.NewLine;
		Assert.Contains("[OpenURL] https://play.google.com/store/apps/details?id=com.example.darkwarrior" + nl
			+ "[OpenURL] https://www.facebook.com/example-game-page/" + nl
			+ "[OpenURL] mailto:support@darkwarrior.example?subject=[DarkWarrior]BugReport&body=" + nl, Output.ToString());
	}

	// The tabs set 60, 30 and 15 frames; the saved choice is applied on the next start.
	[Fact]
	public void FrameRateTabsSet60_30And15()
	{
		EnterGame();
		Run("press GuiMenu OnButton_Option", "toggle GuiOption OnToggle_FrameRate TabFrameMiddle on");
		Assert.Equal(30, Application.targetFrameRate);
		Run("toggle GuiOption OnToggle_FrameRate TabFrameHigh on");
		Assert.Equal(60, Application.targetFrameRate);
		Run("toggle GuiOption OnToggle_FrameRate TabFrameLow on");
		Assert.Equal(15, Application.targetFrameRate);

		Run("press GuiOption OnButton_Close");
		// The frame rate is reset before Boot, so the 15 seen afterwards can only come from the
		// saved choice.
		Application.targetFrameRate = -1;
		Boot();
		Assert.Equal(15, Application.targetFrameRate);
		EnterGame();
		Run("press GuiMenu OnButton_Option");
		Assert.Contains("TabFrameLow: on", Show("GuiOption"));
	}

	// The field music keeps playing; BGM off mutes it and on gives it back, also after a start with
	// BGM saved off.
	[Fact]
	public void BgmOffSilencesTheFieldMusicAndOnRestoresIt()
	{
		EnterGame();
		Run("wait 3");
		// BGM off lowers the field source's volume to 0 without stopping it, so turning it on
		// restores 1 while it is still playing.
		Assert.True(Sound("Field").isPlaying);
		Assert.Equal(1f, Sound("Field").volume);
		Run("press GuiMenu OnButton_Option", "toggle GuiOption OnToggle_Bgm ToggleBgm off");
		Assert.Equal(0f, Sound("Field").volume);
		Assert.Contains("m_labelBgm: BGM OFF", Show("GuiOption"));
		Run("toggle GuiOption OnToggle_Bgm ToggleBgm on");
		Assert.Equal(1f, Sound("Field").volume);
		Assert.True(Sound("Field").isPlaying);

		Run("toggle GuiOption OnToggle_Bgm ToggleBgm off", "press GuiOption OnButton_Close");
		// After a start with BGM saved off, the field music begins muted. Turning BGM on and
		// waiting 3 seconds brings back full volume and playback.
		Boot();
		EnterGame();
		Assert.Equal(0f, Sound("Field").volume);
		Run("press GuiMenu OnButton_Option", "toggle GuiOption OnToggle_Bgm ToggleBgm on", "wait 3");
		Assert.Equal(1f, Sound("Field").volume);
		Assert.True(Sound("Field").isPlaying);
	}

	[Fact]
	public void LanguageSwitchRelabelsTheListedScreensAndEveryLocalizedLabel()
	{
		EnterGame();
		// Escape opens the quit panel and Cancel closes it, so that panel's labels exist to be
		// checked before and after the language switch.
		Run("key Escape", "wait 0.1", "press GuiAppQuit OnButton_Cancel");
		Assert.Contains("Quit the game?", Labels(SingletonUi<GuiAppQuit>.Instance));
		GameObject coupon = Field<GameObject>(SingletonUi<GuiMenu>.Instance, "m_btnCoupon");
		// The coupon button is shown only while Korean is the chosen language.
		Assert.False(coupon.activeSelf);

		// The switch saves the language name and relabels open and closed panels alike; the floor
		// label takes each language's own suffix.
		Run("press GuiMenu OnButton_Option", "toggle GuiOption OnToggle_Language TabKorean on");
		Assert.Equal("Korean", Db.language);
		Assert.Contains("m_labelFloor: 1층", Show("GuiMenu"));
		Assert.True(coupon.activeSelf);
		Assert.Contains("게임을 종료할까요?", Labels(SingletonUi<GuiAppQuit>.Instance));
		Assert.Contains("배경음 켜짐", Labels(SingletonUi<GuiOption>.Instance));
		Assert.Contains("의상", Labels(SingletonUi<GuiCostume>.Instance));
		Assert.Contains("레벨 업", Labels(SingletonUi<GuiMission>.Instance));
		Assert.Contains("치명타 확률", Labels(SingletonUi<GuiStat>.Instance));
		Assert.Contains("낡은 검", Labels(SingletonUi<GuiItem>.Instance));
		Assert.Contains("광고 보고 골드 1,000", Labels(SingletonUi<GuiShop>.Instance));
		TableMgr table = SingletonMono<TableMgr>.Instance;
		// The tip must still come from the tip table, now in Hangul script.
		Assert.Contains(Tip(), table.m_tableTip.m_list.Select(t => table.m_tableText.GetText(t.Text)));
		Assert.Matches("[가-힣]", Tip());

		// Switching to Japanese hides the coupon button again.
		Run("toggle GuiOption OnToggle_Language TabJapan on");
		Assert.Contains("m_labelFloor: 1階", Show("GuiMenu"));
		Assert.False(coupon.activeSelf);
		Assert.Contains("ゲームを終了しますか？", Labels(SingletonUi<GuiAppQuit>.Instance));
		Assert.Contains("BGM オン", Labels(SingletonUi<GuiOption>.Instance));
		Assert.Contains("衣装", Labels(SingletonUi<GuiCostume>.Instance));
		Assert.Contains("レベルアップ", Labels(SingletonUi<GuiMission>.Instance));
		Assert.Contains("クリティカル率", Labels(SingletonUi<GuiStat>.Instance));
		Assert.Contains("古びた剣", Labels(SingletonUi<GuiItem>.Instance));
		Assert.Contains("広告を見て 1,000ゴールド", Labels(SingletonUi<GuiShop>.Instance));
		Assert.Matches("[ぁ-んァ-ン一-龯]", Tip());
	}

	[Fact]
	public void CloudLoadAfterConfirmBringsTheSavedCopyBack()
	{
		EnterGame();
		// Luby is set before the options open, and the floor and a team pet after; all three are
		// in the cloud copy when Save is pressed.
		Db.userInfo.luby = 500;
		Run("press GuiMenu OnButton_Option");
		Db.dungeonData.floor = 5;
		Db.petDataList.Add(new PetData { index = 5, level = 1, equip = 1 });
		Run("press GuiOption OnButton_Save");
		Assert.Contains("[Games] cloud saved", Output.ToString());
		Db.userInfo.luby = 0;
		Db.dungeonData.floor = 1;
		Run("press GuiOption OnButton_Load");
		Assert.Contains("Loading the cloud data replaces your current data.", Show("GuiMsgBox"));
		// Cancel leaves the current data untouched.
		Run("press GuiMsgBox OnButton_Cancel");
		Assert.Equal(0, Db.userInfo.luby);
		// With the list cleared, any pet found in the stage after loading can only come from the
		// cloud copy.
		Db.petDataList.Clear();
		Run("press GuiOption OnButton_Load", "press GuiMsgBox OnButton_Ok", "wait 3");
		Assert.Equal(500, Db.userInfo.luby);
		// The dungeon is rebuilt from the loaded copy: its team pet is in it.
		Assert.Same(Db.petDataList[0], Assert.Single(Field<List<Monster>>(Stage, "m_petList")).UserPetData);
		string menu = Show("GuiMenu");
		Assert.Contains("m_labelLuby: 500", menu);
		Assert.Contains("m_labelFloor: 5F", menu);

		// A cloud copy in plain JSON loads too, and is saved encrypted, so the next start reads it.
		System.IO.File.WriteAllText(System.IO.Path.Combine(DataDir, "cloud_save.dat"), JsonUtility.ToJson(Db).Replace("\"luby\":500", "\"luby\":321"));
		// The file written over the cloud copy holds the current database as JSON with luby
		// changed to 321. Loading it and booting again shows that 321 was kept in the local save.
		Run("press GuiMenu OnButton_Option", "press GuiOption OnButton_Load", "press GuiMsgBox OnButton_Ok", "wait 3");
		Boot();
		Assert.Equal(321, Db.userInfo.luby);
	}

	// Android posts each new top floor to its games service, iOS to Game Center; the menu's button
	// shows the board.
	[Fact]
	public void RankingShowsTheLeaderboardWhereANewTopFloorIsPosted()
	{
		EnterGame();
		Run("press GuiMenu OnButton_Ranking");
		// Opening the ranking first posts the top floor of 1, then prints the board containing it.
		Assert.Matches(@"\[Games\] score 1 posted to top_floor(.|\n)*\[Games\] leaderboard top_floor: .*\b1\b", Output.ToString());

		// Ten kills clear floor 1 and quitting saves the game, so the iOS boot starts with a top
		// floor of 2, which is posted through Game Center.
		Db.dungeonData.killMonster = 10;
		Run("quit");
		Boot(RuntimePlatform.IPhonePlayer);
		EnterGame();
		Assert.Equal(2, Db.topFloor);
		Run("press GuiMenu OnButton_Ranking");
		Assert.Matches(@"\[GameCenter\] score 2 posted to top_floor(.|\n)*\[GameCenter\] leaderboard top_floor: .*\b2\b", Output.ToString());
	}
}

// Battle and floors, skills, dungeons, boss mode, rebirth, save and quit, and the rules they
// rest on: floor clears, death, level up, rebirth floor, daily counters, boss limit, the save file.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests : GameTest
{
	/// <summary>
	/// Shorthand for the user-data singleton that holds Gold and the load-error flag.
	/// </summary>
	static UserDataMgr User => Singleton<UserDataMgr>.Instance;

	/// <summary>
	/// Pets are also Monster components, so they are filtered out, leaving only enemies.
	/// </summary>
	static Monster[] Monsters => UnityEngine.Object.FindObjectsOfType<Monster>().Where(m => !m.IsPet).ToArray();

	/// <summary>
	/// The save file that the save and damage tests read and overwrite directly.
	/// </summary>
	string SaveFile => Path.Combine(DataDir, "DarkWarrior.dat");

	// Waits in half-second steps until the condition holds, at most the given game time.
	void WaitUntil(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.5f)
			Run("wait 0.5");
	}

	#region play
	[Fact]
	public void AutoBattleClearsFloorsWithExperienceDropsAndHitDisplays()
	{
		EnterGame();
		Run("toggle GuiMenu OnToggle_AutoAttack BtnAutoAttack on");
		// Auto attack alone has to clear floor 1 within 40 seconds of game time.
		WaitUntil(() => Db.dungeonData.floor == 2, 40);

		Assert.Equal(2, Db.dungeonData.floor);
		Assert.Equal(2, Db.topFloor);
		// Reaching a new top floor posts it to the top_floor score.
		Assert.Contains("[Games] score 2 posted to top_floor", Output.ToString());
		Assert.True(Db.userInfo.level > 1 && Db.userInfo.blueStone > 0 && User.Gold > 0);
		// Passing true includes inactive objects, so damage numbers and HP bars that have already
		// been hidden still count.
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<GuiDamageNumber>(true));
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<GuiHp>(true));

		Run("wait 5");
		Assert.Contains("LabelFloor: 2", Show("GuiFloor"));
		Assert.Contains("m_labelFloor: 2F", Show("GuiMenu"));
		Assert.NotEmpty(Monsters);

		// Each swing of a combo lasts its own Frame time: the third 21 frames, not the first's 15.
		float third = 0f;
		// Steps single frames, at most 900, until the third swing has been seen and the hero has
		// left the attack state. The peak m_stateTime during Attack3 is that swing's length. The
		// range brackets 0.7 s, which is 21 frames at 30 per second.
		for (int i = 0; i < 900 && !(third > 0f && Hero.State != Unit.EState.Attack); i++)
		{
			EngineLoop.RunFrame();
			if (Hero.State == Unit.EState.Attack && Hero.AttackName == "Attack3")
				third = Math.Max(third, Field<float>(Hero, "m_stateTime"));
		}
		Assert.InRange(third, 0.65f, 0.75f);
	}

	[Fact]
	public void ATapOnAMonsterMakesTheHeroChaseAndKillIt()
	{
		EnterGame();
		Run("wait 2");
		// The monster's collider position becomes a viewport point, then pixels. The invariant
		// culture keeps a decimal point in the command even where the locale would write a comma.
		Vector3 view = Camera.main.WorldToViewportPoint(Monsters[0].Collider.transform.position);
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", view.x * Screen.width, view.y * Screen.height), "wait 5");

		// A tap makes the hero chase without switching auto attack on.
		Assert.False(Hero.IsAutoAttack);
		Assert.True(Db.dungeonData.killMonster > 0);
	}

	[Fact]
	public void SkillButtonsCastWithCooldownAndAutoSkillCastsTheRest()
	{
		EnterGame();
		Run("press GuiPlayerSkill OnButton_Skill BtnSkill_1");
		Assert.Equal(Unit.EState.Skill, Hero.State);
		Run("wait 0.5");
		// Half a second after the cast, 4.5 seconds of cooldown remain, so the cooldown is 5
		// seconds.
		Assert.Contains("BtnSkill_1/m_labelCoolTime: 4.5", Show("GuiPlayerSkill"));

		Run("toggle GuiMenu OnToggle_AutoSkill BtnAutoSkill on", "toggle GuiMenu OnToggle_AutoAttack BtnAutoAttack on", "wait 10");
		Assert.True(Hero.IsAutoSkill && Hero.IsAutoAttack);
		// IsCoolTime is used as a predicate: at least one of slots 2 to 4 must be cooling down,
		// and only auto skill cast those.
		Assert.Contains(Enumerable.Range(2, 3), SingletonMono<GuiPlayerSkill>.Instance.IsCoolTime);

		Run("toggle GuiMenu OnToggle_AutoAttack BtnAutoAttack off");
		Assert.False(Hero.IsAutoAttack);
	}

	[Fact]
	public void DungeonSelectReloadsWithItsOwnFloorRecord()
	{
		// Normal's saved floor is 5. Hard has its own record and starts at 1, and returning to
		// Normal restores 5.
		Db.dungeonData.floor = 5;
		EnterGame();
		Run("press GuiMenu OnButton_Dungeon", "press GuiDungeon OnButton_Hard", "wait 3");
		Assert.Equal("Dungeon_2", SingletonMono<StageMgr>.Instance.GetActiveSceneName());
		Assert.Contains("m_labelFloor: 1F", Show("GuiMenu"));
		Assert.All(Monsters, m => Assert.Equal(2, m.MonsterData.Dungeon));

		Run("press GuiMenu OnButton_Dungeon", "press GuiDungeon OnButton_Normal", "wait 3");
		Assert.Equal("Dungeon_1", SingletonMono<StageMgr>.Instance.GetActiveSceneName());
		Assert.Contains("m_labelFloor: 5F", Show("GuiMenu"));
		Assert.All(Monsters, m => Assert.Equal(1, m.MonsterData.Dungeon));
	}

	[Fact]
	public void BossRunScoresDamageToTheBossAndReturnsToNormalPlay()
	{
		float bossTime = AppDef.BOSS_TIME;
		// A 15-second boss run keeps the test short. The original value is restored in finally, so
		// other tests see it unchanged.
		AppDef.BOSS_TIME = 15;
		try
		{
			EnterGame();
			Run("press GuiMenu OnButton_Boss");
			// All 10 daily runs are available before the start, and starting uses one.
			Assert.Contains("m_labelCount: 10/10", Show("GuiBoss"));
			Run("press GuiBoss OnButton_Start", "wait 5");
			Assert.Equal(EStageMode.Boss, SingletonMono<StageMgr>.Instance.StageMode);
			Assert.Equal(1, Db.bossCount);
			Monster boss = Assert.Single(Monsters);
			Assert.True(boss.MonsterData.IsBoss);

			// Five casts 1.5 seconds apart take 7.5 seconds, more than slot 1's 5-second cooldown,
			// so the second slot-1 press casts again.
			foreach (int slot in new[] { 1, 2, 3, 4, 1 })
				Run("press GuiPlayerSkill OnButton_Skill BtnSkill_" + slot, "wait 1.5");
			// The score is the damage dealt: the boss's maximum HP minus its current HP.
			int score = boss.Hp - boss.CurHp;
			Assert.True(score > 0);
			Assert.Contains("m_labelFloor: score: " + score, Show("GuiMenu"));

			// The result window opens when the boss timer reaches 00:00.
			WaitUntil(() => SingletonUi<GuiBossResult>.Instance.IsOpen(), 5);
			Assert.Contains("m_labelBossTime: 00:00", Show("GuiMenu"));
			Assert.Contains("m_labelScore: " + (boss.Hp - boss.CurHp), Show("GuiBossResult"));

			Run("press GuiBossResult OnButton_Ok", "wait 3");
			Assert.Equal(EStageMode.Normal, SingletonMono<StageMgr>.Instance.StageMode);
			Assert.Contains("m_labelFloor: 1F", Show("GuiMenu"));
		}
		finally
		{
			AppDef.BOSS_TIME = bossTime;
		}
	}

	[Fact]
	public void RebirthAtRebirthFloorPaysBlueStonesAndResetsProgress()
	{
		// Floor 100 gives a reward of 100 blue stones, so the 7 already held become 107. Level,
		// floor, items and skills all reset.
		Db.dungeonData.floor = 100;
		Db.userInfo.level = 40;
		Db.userInfo.blueStone = 7;
		Db.itemDataList.Add(new ItemData { index = 1, level = 3 });
		Db.skillDataList.Add(new SkillData { index = 1, level = 2 });
		EnterGame();
		Run("press GuiMenu OnButton_Rebirth");
		Assert.Contains("m_labelReward: Reward: 100 blue stones", Show("GuiRebirth"));

		Run("press GuiRebirth OnButton_Ok", "wait 2");
		Assert.Equal(107, Db.userInfo.blueStone);
		Assert.Equal(1, Db.userInfo.level);
		Assert.Equal(1, Db.dungeonData.floor);
		Assert.Empty(Db.itemDataList);
		Assert.Empty(Db.skillDataList);
		Assert.Contains("m_labelFloor: 1F", Show("GuiMenu"));
		Assert.NotEmpty(Monsters);

		// In Hard the reward comes from Hard's own floor.
		Db.dungeon2Data.floor = 120;
		Run("press GuiMenu OnButton_Dungeon", "press GuiDungeon OnButton_Hard", "wait 3", "press GuiMenu OnButton_Rebirth");
		Assert.Contains("m_labelReward: Reward: 130 blue stones", Show("GuiRebirth"));
		Run("press GuiRebirth OnButton_Ok", "wait 2");
		Assert.Equal((237, 1), (Db.userInfo.blueStone, Db.dungeon2Data.floor));
	}

	[Fact]
	public void SaveIsEncryptedInItsWrapperAndLoadsOnTheNextStart()
	{
		EnterGame();
		Run("toggle GuiMenu OnToggle_AutoAttack BtnAutoAttack on", "wait 10");
		Db.userInfo.luby = 77;
		// The file is read after the dungeon menu is opened and closed, and it must already hold
		// luby 77.
		Run("press GuiMenu OnButton_Dungeon", "press GuiDungeon OnButton_Close");
		string json;
		// Reads the file in this order: a 0 byte, 16 bytes not checked, a 6 byte, an Int32, a
		// length-prefixed string, and a final 11 byte. The string must not show "luby" in readable
		// form until it is decrypted.
		using (BinaryReader reader = new BinaryReader(File.OpenRead(SaveFile)))
		{
			Assert.Equal(0, reader.ReadByte());
			reader.ReadBytes(16);
			Assert.Equal(6, reader.ReadByte());
			reader.ReadInt32();
			string stored = reader.ReadString();
			Assert.DoesNotContain("luby", stored);
			json = Func.Decrypt(stored);
			Assert.Contains("\"luby\":77", json);
			Assert.Equal(11, reader.ReadByte());
		}

		Boot();
		Assert.False(User.m_isLoadError);
		// After the restart, the loaded data serialises to exactly the decrypted text, so saving
		// and loading round-trip with nothing lost.
		Assert.Equal(json, JsonUtility.ToJson(Db));
		EnterGame();
		Assert.Contains("m_labelLuby: 77", Show("GuiMenu"));
	}

	[Fact]
	public void EscapeAsksConfirmingQuitsAndSavesAndPausingSaves()
	{
		EnterGame();
		Run("key Escape");
		Assert.True(SingletonUi<GuiAppQuit>.Instance.IsOpen());
		Run("press GuiAppQuit OnButton_Cancel");
		Assert.False(SingletonUi<GuiAppQuit>.Instance.IsOpen());

		Db.userInfo.luby = 55;
		Run("key Escape", "press GuiAppQuit OnButton_Ok");
		// OK on the quit box asks the application to quit and saves, since the next boot sees 55.
		Assert.True(Application.isQuitRequested);
		Assert.Contains("Application.Quit", Output.ToString());
		Boot();
		Assert.Equal(55, Db.userInfo.luby);

		EnterGame();
		Db.userInfo.luby = 66;
		// Pause(false) writes nothing, so the value 66 is lost. Pause(true) saves it.
		EngineLoop.Pause(false);
		Boot();
		Assert.Equal(55, Db.userInfo.luby);

		EnterGame();
		Db.userInfo.luby = 66;
		EngineLoop.Pause(true);
		Boot();
		Assert.Equal(66, Db.userInfo.luby);
	}
	#endregion

	#region rules
	[Fact]
	public void FloorClearsAtMonsterSizeKillsAndABossFloorAtFive()
	{
		// Level 60 and floor 9 set up the boss-floor checks. Nine kills leave floor 9 as it is;
		// the tenth kill moves to floor 10 and resets the kill count.
		Db.userInfo.level = 60;
		Db.dungeonData.floor = 9;
		EnterGame();

		Db.dungeonData.killMonster = 9;
		Stage.OnDeathMonster();
		Assert.Equal(9, Db.dungeonData.floor);

		Db.dungeonData.killMonster = 10;
		Stage.OnDeathMonster();
		Assert.Equal(10, Db.dungeonData.floor);
		Assert.Equal(0, Db.dungeonData.killMonster);
		Run("wait 5");
		// Floor 10 is a boss floor that needs only 5 kills: 4 kills keep it, 5 move on to floor
		// 11, which has no boss.
		Assert.Contains("LabelFloor: Boss", Show("GuiFloor"));
		Assert.Contains("m_labelMonsterCount: 0/5", Show("GuiMenu"));
		Assert.Contains(Monsters, m => m.MonsterData.IsBoss);

		Db.dungeonData.killMonster = 4;
		Stage.OnDeathMonster();
		Assert.Equal(10, Db.dungeonData.floor);
		Db.dungeonData.killMonster = 5;
		Stage.OnDeathMonster();
		Assert.Equal(11, Db.dungeonData.floor);
		Run("wait 5");
		Assert.DoesNotContain(Monsters, m => m.MonsterData.IsBoss);

		// A saved floor whose kills already reached MonsterSize moves on when the game starts.
		Db.dungeonData.killMonster = 10;
		// Reloading Normal with 10 kills already saved moves straight on from 11 to 12.
		Run("press GuiMenu OnButton_Dungeon", "press GuiDungeon OnButton_Normal", "wait 3");
		Assert.Equal(12, Db.dungeonData.floor);
		Assert.Equal(0, Db.dungeonData.killMonster);
	}

	[Fact]
	public void HeroDeathDropsOneFloorButNeverBelowOne()
	{
		Db.dungeonData.floor = 2;
		Db.dungeonData.killMonster = 3;
		// With 1 HP, the hero dies soon after entering, dropping from floor 2 to 1 and clearing
		// the 3 kills.
		Db.heroHp = 1;
		EnterGame();
		WaitUntil(() => Db.dungeonData.floor == 1, 20);
		Assert.Equal(1, Db.dungeonData.floor);
		Assert.Equal(0, Db.dungeonData.killMonster);

		Run("wait 2");
		// The hero comes back at full HP. A second death on floor 1 stays on floor 1 but still
		// clears the kills.
		Assert.Equal(Hero.Hp, Hero.CurHp);
		Db.dungeonData.killMonster = 2;
		Stage.OnDeathPlayer();
		Run("wait 2");
		Assert.Equal(1, Db.dungeonData.floor);
		Assert.Equal(0, Db.dungeonData.killMonster);
		Assert.Contains("m_labelFloor: 1F", Show("GuiMenu"));
	}

	[Fact]
	public void ExperiencePastLevelUpExpRaisesOneLevelAndCarriesTheRest()
	{
		EnterGame();
		// Each kill adds 5 experience here (14 → 19). The next kill makes 24, past the level-1
		// need of 20, so the hero becomes level 2 with 4 left over.
		Db.userInfo.exp = 14;
		Stage.OnDeathMonster();
		Assert.Equal((1, 19), (Db.userInfo.level, Db.userInfo.exp));

		Stage.OnDeathMonster();
		Assert.Equal((2, 4), (Db.userInfo.level, Db.userInfo.exp));

		// 100 + 5 = 105 at level 2, whose need is 30, raises just one level to 3 and carries 75,
		// even though 75 would cover further levels.
		Db.userInfo.exp = 100;
		Stage.OnDeathMonster();
		Assert.Equal((3, 75), (Db.userInfo.level, Db.userInfo.exp));
		Assert.Contains("m_labelLevel: 3", Show("GuiMenu"));
	}

	[Fact]
	public void RebirthIsRefusedBelowRebirthFloor()
	{
		Db.dungeonData.floor = 99;
		Db.userInfo.level = 30;
		EnterGame();
		Run("press GuiMenu OnButton_Rebirth");
		// Below the rebirth floor the reward shows 0. OK is refused, the window stays open, and
		// floor, level and blue stones stay unchanged.
		Assert.Contains("m_labelReward: Reward: 0 blue stones", Show("GuiRebirth"));

		Run("press GuiRebirth OnButton_Ok", "wait 2");
		Assert.Contains("You have not reached the rebirth floor yet.", Show("GuiMsgBox"));
		Assert.True(SingletonUi<GuiRebirth>.Instance.IsOpen());
		Assert.Equal((99, 30, 0), (Db.dungeonData.floor, Db.userInfo.level, Db.userInfo.blueStone));
	}

	[Fact]
	public void DailyCountersResetWhenTheDateStringChanges()
	{
		EnterGame();
		// Setting today to the current date keeps the counters. Four boss runs used leave 6 of 10.
		string today = Db.today = Singleton<TimeMgr>.Instance.GetToday();
		Db.bossCount = 4;
		Db.unityAdsCount = 2;
		Run("press GuiMenu OnButton_Boss");
		Assert.Contains("m_labelCount: 6/10", Show("GuiBoss"));
		Assert.Equal(2, Db.unityAdsCount);
		Run("press GuiBoss OnButton_Close");

		// Any other date string counts as a new day. Opening the boss menu clears all four
		// counters and stores today's date.
		Db.today = "20000101";
		Db.bossCount = 10;
		Db.unityAdsLubyCount = 3;
		Db.unityAdsRemainTime = 50;
		Run("press GuiMenu OnButton_Boss");
		Assert.Contains("m_labelCount: 10/10", Show("GuiBoss"));
		Assert.Equal(today, Db.today);
		Assert.Equal((0, 0, 0, 0f), (Db.bossCount, Db.unityAdsCount, Db.unityAdsLubyCount, Db.unityAdsRemainTime));
		Run("press GuiBoss OnButton_Close");

		// Opening the shop runs the same date check.
		Db.today = "20000102";
		Db.unityAdsCount = 5;
		Run("press GuiMenu OnButton_Shop");
		Assert.Equal((today, 0), (Db.today, Db.unityAdsCount));
	}

	[Fact]
	public void BossRunIsRefusedPastTheDailyLimit()
	{
		EnterGame();
		Db.today = Singleton<TimeMgr>.Instance.GetToday();
		// At the daily limit, Start is refused with a message. The count does not move and the
		// mode stays Normal.
		Db.bossCount = AppDef.BOSS_TODAY_SIZE;
		Run("press GuiMenu OnButton_Boss", "press GuiBoss OnButton_Start", "wait 3");
		Assert.Contains("No boss runs are left today.", Show("GuiMsgBox"));
		Assert.Equal(AppDef.BOSS_TODAY_SIZE, Db.bossCount);
		Assert.Equal(EStageMode.Normal, SingletonMono<StageMgr>.Instance.StageMode);

		// One run below the limit lets the start go through, which uses the last run.
		Db.bossCount = AppDef.BOSS_TODAY_SIZE - 1;
		Run("press GuiMsgBox OnButton_Ok", "press GuiBoss OnButton_Start", "wait 3");
		Assert.Equal(EStageMode.Boss, SingletonMono<StageMgr>.Instance.StageMode);
		Assert.Equal(AppDef.BOSS_TODAY_SIZE, Db.bossCount);
	}

	[Fact]
	public void BossRunEndsOnTheHerosDeathOrAKillWithoutFloorLossOrExperience()
	{
		Db.dungeonData.floor = 4;
		EnterGame();
		Run("press GuiMenu OnButton_Boss", "press GuiBoss OnButton_Start", "wait 3");
		// A death in boss mode ends the run with the result window, and the saved floor 4 is kept.
		Stage.OnDeathPlayer();
		Run("wait 2");
		Assert.True(SingletonUi<GuiBossResult>.Instance.IsOpen());
		Assert.Equal(4, Db.dungeonData.floor);

		Run("press GuiBossResult OnButton_Ok", "wait 3", "press GuiMenu OnButton_Boss", "press GuiBoss OnButton_Start", "wait 3");
		// Killing the boss also ends the run, and it gives no experience: level 1, exp 0.
		Stage.OnDeathMonster();
		Run("wait 2");
		Assert.True(SingletonUi<GuiBossResult>.Instance.IsOpen());
		Assert.Equal((1, 0), (Db.userInfo.level, Db.userInfo.exp));
	}

	[Fact]
	public void DamagedSaveSetsTheLoadErrorAndKeepsAFreshGame()
	{
		EnterGame();
		Db.userInfo.luby = 9;
		// Pausing writes the save, giving a known good file to damage.
		EngineLoop.Pause(true);
		byte[] good = File.ReadAllBytes(SaveFile);

		byte[] flipped = (byte[])good.Clone();
		flipped[good.Length / 2] ^= 1;
		byte[] plain;
		using (MemoryStream stream = new MemoryStream())
		{
			BinaryWriter writer = new BinaryWriter(stream);
			// 22 bytes is the header read in the save test (1 + 16 + 1 + 4). The plain copy keeps
			// that header but stores the JSON unencrypted.
			writer.Write(good, 0, 22);
			writer.Write(JsonUtility.ToJson(Db));
			writer.Flush();
			plain = stream.ToArray();
		}

		// The four damaged files are: cut to 40 bytes, first byte set to 1, one bit flipped
		// halfway, and unencrypted content. Each must raise the load error and load a fresh game.
		foreach (byte[] damaged in new[] { good[..40], new byte[] { 1 }.Concat(good[1..]).ToArray(), flipped, plain })
		{
			File.WriteAllBytes(SaveFile, damaged);
			Boot();
			Assert.True(User.m_isLoadError);
			Assert.Equal((0, false), (Db.userInfo.luby, Db.isTutorial));
		}

		// Entering after the failed load starts the tutorial at level 1.
		EnterGame();
		Assert.True(Db.isTutorial);
		Assert.Contains("m_labelLevel: 1", Show("GuiMenu"));
	}
	#endregion
}

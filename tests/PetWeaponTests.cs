// Pets and weapons pressed as the host presses them, then the rules they rest on:
// gacha refusals and the ten-pull guarantee, selling, enchant and mix, slots, the weapon grade-up.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact seeds pets or weapons straight into the database, drives the pet and weapon panels
/// with host commands, and checks balances, lists and labels.
/// </summary>
public class PetWeaponTests : GameTest
{
	/// <summary>
	/// Looks up a pet's grade in the pet table by its index; the weapon overload below does the
	/// same with the weapon table.
	/// </summary>
	static int Grade(PetData pet) => TableMgr.Instance.m_tablePet.Find(pet.index).Grade;

	static int Grade(WeaponData weapon) => TableMgr.Instance.m_tableWeapon.Find(weapon.index).Grade;

	/// <summary>
	/// Reads and writes gold through the user data manager's Gold, narrowed to int, so the tests
	/// can set and compare gold as a plain number.
	/// </summary>
	static int Gold
	{
		get => (int)Singleton<UserDataMgr>.Instance.Gold;
		set => Singleton<UserDataMgr>.Instance.Gold = value;
	}

	/// <summary>
	/// Appends the pet to the saved list and returns that same object, so the test can change it or
	/// compare against it later.
	/// </summary>
	static PetData Pet(int index, int level = 1, int enchant = 0)
	{
		PetData pet = new PetData { index = index, level = level, enchant = enchant };
		Db.petDataList.Add(pet);
		return pet;
	}

	static WeaponData Weapon(int index, int level = 1)
	{
		WeaponData weapon = new WeaponData { index = index, level = level };
		Db.weaponDataList.Add(weapon);
		return weapon;
	}

	// The message box's text; then OK closes it.
	string Message()
	{
		// The text is read before OK is pressed, and the box is then closed, so the next refusal
		// opens a fresh box.
		string text = Show("GuiMsgBox");
		Run("press GuiMsgBox OnButton_Ok");
		return text;
	}

	/// <summary>
	/// Counts grid cells by their grade label lines in the show output, splitting on '\n'.
	/// </summary>
	static int Cells(string shown) => shown.Split('\n').Count(line => line.Contains("/m_grid/") && line.Contains("m_labelGrade"));

	#region play
	[Fact]
	public void PetGachaPullsPayAddPetsAndSaveAtOnce()
	{
		EnterGame();
		// 1100 luby pays for a single pull (100) and a ten-pull (1000); 1000 blue stones pay for
		// one blue-stone pull. That makes 1 + 11 + 1 = 13 pets and leaves both balances at 0.
		Db.userInfo.luby = 1100;
		Db.userInfo.blueStone = 1000;
		Run("press GuiMenu OnButton_Monster", "press GuiPet OnButton_PetGacha", "press GuiPetGacha OnButton_Ok",
			"press GuiPetGacha OnButton_Summon10");
		// The ten-pull adds eleven pets.
		Assert.Equal(11, Cells(Show("GuiPetGachaResult10")));
		Run("press GuiPetGacha OnButton_OkBluestone");
		// The pet at index 12 is the last one added, the blue-stone pull's result, which is shown
		// on its own.
		Assert.Contains("GuiPetGachaResult/m_labelGrade: " + Func.GradeToString(Grade(Db.petDataList[12])), Show("GuiPetGachaResult"));
		Assert.Contains("m_labelSlotSize: 13/20", Show("GuiPet"));

		// A fresh boot still reads the spent balances and the 13 pets, so each pull was saved when
		// it was made.
		Boot();
		Assert.Equal((0, 0, 13), (Db.userInfo.luby, Db.userInfo.blueStone, Db.petDataList.Count));
	}

	[Fact]
	public void PetTeamInBringsThePetIntoTheDungeonAndTeamOutTakesItAway()
	{
		EnterGame();
		PetData pet = Pet(5);
		Run("press GuiMenu OnButton_Monster", "press GuiPet OnButton_Pet 3", "press GuiPetInfo OnButton_TeamIn",
			"press GuiPet OnButton_Pet 0");
		// TeamIn sets equip to 1, and the stage gains a single unit tied to this same PetData,
		// placed about one unit behind the hero on x.
		Assert.Equal(1, pet.equip);
		Assert.Contains("Team/TeamPet_1/m_labelLevel: LV.1/30", Show("GuiPet"));
		Monster unit = Assert.Single(Field<List<Monster>>(Stage, "m_petList"));
		Assert.Same(pet, unit.UserPetData);
		Assert.InRange(unit.transform.position.x - Hero.transform.position.x, -1.2f, -0.8f);

		// A second pet of the same kind in slot 2: taking it off removes its own unit.
		Run("press GuiPet Close");
		// A second index-5 pet at level 5 goes into slot 2; quitting and booting rebuild the stage
		// with both units.
		Pet(5, 5).equip = 2;
		Run("quit");
		Boot();
		EnterGame();
		List<Monster> pets = Field<List<Monster>>(Stage, "m_petList");
		unit = pets.Single(p => p.UserPetData.level == 5);
		// Row 1 opens the slot-2 pet. TeamOut clears its equip and removes only its own unit,
		// whose destroyed object then compares equal to null.
		Run("press GuiMenu OnButton_Monster", "press GuiPet OnButton_Pet 1", "press GuiPetInfo OnButton_TeamOut");
		Assert.Equal(0, Db.petDataList[1].equip);
		Assert.Same(Db.petDataList[0], Assert.Single(pets).UserPetData);
		Assert.True(unit == null);
	}

	[Fact]
	public void PetLevelUpEnchantAndMixSpendGoldAndMakeANextGradePet()
	{
		EnterGame();
		Gold = 100000;
		PetData target = Pet(5, 29, 2);
		PetData material = Pet(6);
		Pet(6, 30, 3);
		// Level 29 to 30 costs 1800 gold. Enchant 2 to 3 uses up the level-1 index-6 pet as
		// material and costs 4500.
		Run("press GuiMenu OnButton_Monster", "press GuiPet OnButton_Pet 3", "press GuiPetInfo OnButton_LevelUp",
			"press GuiPetInfo OnButton_Enchant", "press GuiPetInfoEnchant OnButton_Pet 0", "press GuiPetInfoEnchant OnButton_Enchant");
		Assert.Equal((30, 3, 100000 - 1800 - 4500), (target.level, target.enchant, Gold));
		Assert.DoesNotContain(material, Db.petDataList);

		// Mixing with the index-6 pet at level 30 and enchant 3 costs 9000 and removes both pets.
		// It leaves one new level-1 pet of grade 4, shown as C, and the info panel closes.
		Run("press GuiPetInfoEnchant Close", "press GuiPetInfo OnButton_Mix", "press GuiPetInfoMix OnButton_Pet 0",
			"press GuiPetInfoMix OnButton_Mix");
		PetData made = Assert.Single(Db.petDataList);
		Assert.Equal((4, 1, 100000 - 1800 - 4500 - 9000), (Grade(made), made.level, Gold));
		Assert.Contains("GuiPetGachaResult/m_labelGrade: C", Show("GuiPetGachaResult"));
		Assert.False(SingletonUi<GuiPetInfo>.Instance.IsOpen());
	}

	[Fact]
	public void PetLockSellOneAndCatalogue()
	{
		EnterGame();
		PetData pet = Pet(13);
		Run("press GuiMenu OnButton_Monster", "press GuiPet OnButton_Pet 3", "press GuiPetInfo OnButton_Locked");
		Assert.True(pet.locked);
		// The pet is unlocked before selling; after OK, the index-13 pet sells for 4900 gold and
		// the list is empty.
		Run("press GuiPetInfo OnButton_UnLocked", "press GuiPetInfo OnButton_Sell");
		Assert.False(pet.locked);
		Assert.Contains("Sell for 4.9K gold?", Message());
		Assert.Equal((0, 4900), (Db.petDataList.Count, Gold));
		Assert.Contains("m_labelSlotSize: 0/20", Show("GuiPet"));

		// Catalogue row 14 shows table values rather than an owned pet.
		Run("press GuiPet OnButton_PetList", "press GuiPetList OnButton_Pet 14");
		Assert.Contains("m_labelStat: Grade SSS / ATK 54 / Critical rate 12% / Evade rate 6%", Show("GuiPetListInfo"));
	}

	[Fact]
	public void WeaponGachaPullsPayAddWeaponsAndSaveAtOnce()
	{
		EnterGame();
		Db.userInfo.luby = 1100;
		Db.userInfo.blueStone = 1000;
		// The same spending as the pet pulls: single, ten and blue-stone pulls make 13 weapons.
		Run("press GuiMenu OnButton_Weapon", "press GuiWeapon OnButton_WeaponGacha", "press GuiWeaponGacha OnButton_Summon",
			"press GuiWeaponGacha OnButton_Summon10");
		Assert.Equal(11, Cells(Show("GuiWeaponGachaResult10")));
		Run("press GuiWeaponGacha OnButton_SummonBluestone");
		Assert.Contains("GuiWeaponGachaResult/m_labelGrade: " + Func.GradeToString(Grade(Db.weaponDataList[12])), Show("GuiWeaponGachaResult"));
		Assert.Contains("m_labelSlotSize: 13/20", Show("GuiWeapon"));

		Boot();
		Assert.Equal((0, 0, 13), (Db.userInfo.luby, Db.userInfo.blueStone, Db.weaponDataList.Count));
	}

	[Fact]
	public void EquippedWeaponArmsTheHeroAndLevelsUpEnchantsAndComesOff()
	{
		EnterGame();
		// 5 blue stones and 500 gold are exactly what one level-up and one enchant cost together,
		// so both balances end at 0.
		Db.userInfo.blueStone = 5;
		Gold = 500;
		WeaponData sword = Weapon(1);
		Transform hand = Field<Transform>(Hero, "m_weaponR");
		// Before equipping, the hero's right hand holds a single child, the scythe. TeamIn swaps
		// in a sword clone and TeamOut a scythe clone.
		Assert.Equal("scythe", hand.Cast<Transform>().Single().name);
		Run("press GuiMenu OnButton_Weapon", "press GuiWeapon OnButton_Weapon 0", "press GuiWeaponInfo OnButton_TeamIn");
		Assert.Equal("sword(Clone)", hand.Cast<Transform>().Single().name);
		Assert.Contains("GuiWeapon/m_labelLevel: LV.1/10", Show("GuiWeapon"));

		Run("press GuiWeapon OnButton_Weapon", "press GuiWeaponInfo OnButton_LevelUp", "press GuiWeaponInfo OnButton_Enchant",
			"press GuiWeaponEnchant OnButton_Enchant", "press GuiWeaponEnchant Close", "press GuiWeaponInfo Close",
			"press GuiWeapon Close", "press GuiMenu OnButton_Hero");
		Assert.Equal((2, 1, 0, 0), (sword.level, sword.enchant, Db.userInfo.blueStone, Gold));
		// A sword at level 2 with enchant 1 makes hero info show ATK 26.
		Assert.Contains("ATK 26 /", Show("GuiPlayerInfo"));

		Run("press GuiPlayerInfo Close", "press GuiMenu OnButton_Weapon", "press GuiWeapon OnButton_Weapon", "press GuiWeaponInfo OnButton_TeamOut");
		Assert.Equal(0, sword.equip);
		Assert.Equal("scythe(Clone)", hand.Cast<Transform>().Single().name);
	}
	#endregion

	#region rules
	[Fact]
	public void GachaIsRefusedWithoutLubyBlueStonesOrFreeSlots()
	{
		EnterGame();
		// 999 luby is one short of a ten-pull (1000), and 999 blue stones is one short of a
		// blue-stone pull.
		Db.userInfo.luby = 999;
		Db.userInfo.blueStone = 999;
		Run("press GuiMenu OnButton_Monster", "press GuiPet OnButton_PetGacha", "press GuiPetGacha OnButton_Summon10");
		Assert.Contains("Not enough luby.", Message());
		Run("press GuiPetGacha OnButton_OkBluestone");
		Assert.Contains("Not enough blue stones.", Message());
		Db.userInfo.luby = 1000;
		// With 10 of 20 slots used, a ten-pull that needs 11 slots is refused. With all 20 used,
		// even a single pull is refused, and the balances and count stay the same.
		for (int i = 0; i < 10; i++)
			Pet(1);
		Run("press GuiPetGacha OnButton_Summon10");
		Assert.Contains("Not enough free inventory slots.", Message());
		for (int i = 0; i < 10; i++)
			Pet(1);
		Run("press GuiPetGacha OnButton_Ok");
		Assert.Contains("Your inventory is full.", Message());
		Assert.Equal((1000, 999, 20), (Db.userInfo.luby, Db.userInfo.blueStone, Db.petDataList.Count));

		// 99 luby is one short of a single weapon pull.
		Db.userInfo.luby = 99;
		Run("press GuiPetGacha Close", "press GuiPet Close", "press GuiMenu OnButton_Weapon", "press GuiWeapon OnButton_WeaponGacha",
			"press GuiWeaponGacha OnButton_Summon");
		Assert.Contains("Not enough luby.", Message());
		Db.userInfo.blueStone = 1000;
		for (int i = 0; i < 20; i++)
			Weapon(1);
		Run("press GuiWeaponGacha OnButton_SummonBluestone");
		Assert.Contains("Your inventory is full.", Message());
		Assert.Equal((99, 1000, 20), (Db.userInfo.luby, Db.userInfo.blueStone, Db.weaponDataList.Count));
	}

	[Fact]
	public void TenPullAddsElevenWithAGradeSixWhenTheTenDrewNone()
	{
		EnterGame();
		Db.userInfo.luby = 2000;
		Run("press GuiMenu OnButton_Monster", "press GuiPet OnButton_PetGacha");
		// Setting seed 2 just before each ten-pull makes the first ten draws hold no grade 6, so
		// the eleventh pet or weapon is the grade-6 one.
		Random.InitState(2);
		Run("press GuiPetGacha OnButton_Summon10", "press GuiPetGacha Close", "press GuiPet Close", "press GuiMenu OnButton_Weapon",
			"press GuiWeapon OnButton_WeaponGacha");
		Random.InitState(2);
		Run("press GuiWeaponGacha OnButton_Summon10");

		foreach (List<int> grades in new[] { Db.petDataList.Select(Grade).ToList(), Db.weaponDataList.Select(Grade).ToList() })
		{
			Assert.Equal(11, grades.Count);
			Assert.DoesNotContain(6, grades.Take(10));
			Assert.Equal(6, grades[10]);
		}
	}

	[Fact]
	public void LockedOrEquippedOnesAreNotSoldAndAGradeSaleTakesOnlyTheFreeOnesOfThatGrade()
	{
		EnterGame();
		PetData locked = Pet(5);
		locked.locked = true;
		PetData team = Pet(6);
		team.equip = 1;
		PetData other = Pet(1);
		Pet(5);
		Pet(6);
		Run("press GuiMenu OnButton_Monster", "press GuiPet OnButton_Pet 3", "press GuiPetInfo OnButton_Sell");
		Assert.Contains("Cannot sell while it is locked.", Message());
		// The index-5 and index-6 pets share grade D. The grade sale skips the locked and team
		// pets and sells the two free copies at 900 each, for 1800.
		Run("press GuiPetInfo OnButton_SellGrade");
		Assert.Contains("Sell 2 of grade D for 1.8K gold?", Message());
		Assert.Equal(new[] { locked, team, other }, Db.petDataList);
		// Row 0 is the team pet, which is refused as equipped.
		Run("press GuiPet OnButton_Pet 0", "press GuiPetInfo OnButton_Sell");
		Assert.Contains("Cannot sell while it is equipped.", Message());

		WeaponData lockedWeapon = Weapon(5);
		lockedWeapon.locked = true;
		WeaponData equipped = Weapon(6);
		equipped.equip = 1;
		WeaponData otherWeapon = Weapon(1);
		Weapon(6);
		Run("press GuiPetInfo Close", "press GuiPet Close", "press GuiMenu OnButton_Weapon", "press GuiWeapon OnButton_Weapon 0",
			"press GuiWeaponInfo OnButton_Sell");
		Assert.Contains("Cannot sell while it is locked.", Message());
		// Only the free index-6 weapon of grade D sells, for 900, bringing gold to 1800 + 900 =
		// 2700.
		Run("press GuiWeaponInfo OnButton_SellGrade");
		Assert.Contains("Sell 1 of grade D for 900 gold?", Message());
		Assert.Equal(new[] { lockedWeapon, equipped, otherWeapon }, Db.weaponDataList);
		Run("press GuiWeapon OnButton_Weapon", "press GuiWeaponInfo OnButton_Sell");
		Assert.Contains("An equipped weapon cannot be used for this.", Message());
		Assert.Equal(2700, Gold);
	}

	[Fact]
	public void EnchantUsesUpOneSameGradeFreePetAndMixNeedsBothPetsMaxed()
	{
		EnterGame();
		Gold = 100000;
		PetData target = Pet(5, 29, 0);
		Pet(1, 10, 1);
		Pet(6).equip = 1;
		PetData material = Pet(6);
		Pet(6, 29, 3);
		Pet(6, 30, 2);
		PetData maxed = Pet(6, 30, 3);
		// Mix checks the level first and then the enchant.
		Run("press GuiMenu OnButton_Monster", "press GuiPet OnButton_Pet 3", "press GuiPetInfo OnButton_Mix");
		Assert.Contains("The level is not at its maximum yet.", Message());
		target.level = 30;
		Run("press GuiPetInfo OnButton_Mix");
		Assert.Contains("The enchant is not at its maximum yet.", Message());

		Run("press GuiPetInfo OnButton_Enchant");
		// Four free grade-D pets are listed: the material, the 29/3 pet, the 30/2 pet and the
		// maxed one. The grade-1 pet and the team pet are left out, and row 0 is the material.
		Assert.Equal(4, Cells(Show("GuiPetInfoEnchant")));
		Run("press GuiPetInfoEnchant OnButton_Pet 0", "press GuiPetInfoEnchant OnButton_Enchant");
		Assert.Equal(1, target.enchant);
		Assert.DoesNotContain(material, Db.petDataList);
		Assert.Equal(6, Db.petDataList.Count);

		target.enchant = 3;
		Run("press GuiPetInfoEnchant Close", "press GuiPetInfo OnButton_Mix");
		// Only the pet at level 30 with enchant 3 is offered as a mix partner.
		Assert.Equal(1, Cells(Show("GuiPetInfoMix")));
		Run("press GuiPetInfoMix OnButton_Pet 0", "press GuiPetInfoMix OnButton_Mix");
		Assert.DoesNotContain(target, Db.petDataList);
		Assert.DoesNotContain(maxed, Db.petDataList);
		// What remains is the index-1 pet, three index-6 pets and the new grade-4 pet.
		Assert.Equal(new[] { 1, 3, 3, 3, 4 }, Db.petDataList.Select(Grade));
	}

	[Fact]
	public void SlotsGrowByFiveForLubyAndStopAtOneHundred()
	{
		EnterGame();
		Db.userInfo.luby = 150;
		// Each slot add takes 100 luby for 5 slots. 150 luby pays once, taking slots from 20 to
		// 25, and the second add is refused with 50 left.
		Run("press GuiMenu OnButton_Monster", "press GuiPet OnButton_PetSlotAdd", "press GuiPetSlotAdd OnButton_Ok",
			"press GuiPet OnButton_PetSlotAdd", "press GuiPetSlotAdd OnButton_Ok");
		Assert.Contains("Not enough luby.", Message());
		Assert.Equal((25, 50), (Db.petInvenSize, Db.userInfo.luby));
		Assert.Contains("m_labelSlotSize: 0/25", Show("GuiPet"));

		Db.userInfo.luby = 200;
		Db.weaponInvenSize = 95;
		// Weapon slots at 95 grow to the cap of 100; the second add is refused because of the cap,
		// even though 100 luby remain.
		Run("press GuiPetSlotAdd Close", "press GuiPet Close", "press GuiMenu OnButton_Weapon", "press GuiWeapon OnButton_WeaponSlotAdd",
			"press GuiWeaponSlotAdd OnButton_Ok", "press GuiWeapon OnButton_WeaponSlotAdd", "press GuiWeaponSlotAdd OnButton_Ok");
		Assert.Contains("The inventory cannot grow any further.", Message());
		Assert.Equal((100, 100), (Db.weaponInvenSize, Db.userInfo.luby));
	}

	[Fact]
	public void WeaponGradeUpReplacesOnlyAMaxLevelWeaponBelowTheTopGradeWithOneOfTheNextGrade()
	{
		EnterGame();
		Db.userInfo.blueStone = 335;
		// Weapon 1 at level 9 is one level below its max; weapon 13 is at the top grade.
		WeaponData weapon = Weapon(1, 9);
		WeaponData top = Weapon(13, 3);
		Run("press GuiMenu OnButton_Weapon", "press GuiWeapon OnButton_Weapon 1");
		Assert.Contains("m_labelLevelUpPrice: 235", Show("GuiWeaponInfo"));
		// Level 3 to 4 costs 235 blue stones, taking 335 down to 100. The grade-up on the top
		// weapon is then refused without spending anything.
		Run("press GuiWeaponInfo OnButton_LevelUp", "press GuiWeaponInfo OnButton_Upgrade", "press GuiWeaponUpgrade OnButton_Upgrade");
		Assert.Contains("Already at the highest grade.", Message());
		Assert.Equal((4, 100), (top.level, Db.userInfo.blueStone));

		Run("press GuiWeaponUpgrade Close", "press GuiWeaponInfo Close", "press GuiWeapon OnButton_Weapon 0",
			"press GuiWeaponInfo OnButton_Upgrade", "press GuiWeaponUpgrade OnButton_Upgrade");
		Assert.Contains("The level is not at its maximum yet.", Message());
		weapon.level = 10;
		// At level 10 the grade-up spends 50, removes the weapon and appends a level-1 weapon of
		// grade 2, shown as E.
		Run("press GuiWeaponUpgrade OnButton_Upgrade");
		Assert.DoesNotContain(weapon, Db.weaponDataList);
		WeaponData made = Db.weaponDataList.Last();
		Assert.Equal((2, 2, 1, 50), (Db.weaponDataList.Count, Grade(made), made.level, Db.userInfo.blueStone));
		Assert.Contains("GuiWeaponGachaResult/m_labelGrade: E", Show("GuiWeaponGachaResult"));
	}
	#endregion
}

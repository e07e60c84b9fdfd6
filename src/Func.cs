/*
 * Game formulas and helpers: the save-file cipher, the packet checksum, the gold display, grade
 * names and prices, and every stat of the hero, pets and monsters.
 * Stats: the hero grows with userInfo.level and the blue-stone stat levels (statDataList x
 * TableStat.Stat by type); equipment adds attack and defence by upgrade level; the equipped weapon
 * adds attack, pet attack, critical and evade; pets grow with level and enchant; monsters grow with
 * the current dungeon floor. There is no costume table, so costume bonuses are 0.
 */
using System;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Func
{
	#region security

	// The save file and the cloud copy must open on any device and after reinstalling, so the
	// keys are derived from fixed app values rather than from anything on the device.
	private const string SECRET = "DarkWarrior.UserData.v1";
	private static readonly byte[] SALT = Encoding.UTF8.GetBytes("DarkWarrior-Salt-2016");
	private const int IV_SIZE = 16;
	private const int MAC_SIZE = 32;

	private static byte[] m_encKey;
	private static byte[] m_macKey;

	/// <summary>
	/// Derives the AES-256 key and the HMAC-SHA256 key (PBKDF2 over the app secret).
	/// </summary>
	public static void SecurityInit()
	{
		byte[] keys = Rfc2898DeriveBytes.Pbkdf2(SECRET, SALT, 10000, HashAlgorithmName.SHA256, 64);
		m_encKey = keys[..32];
		m_macKey = keys[32..];
	}

	/// <summary>
	/// Base64 of IV + AES-CBC(UTF-8 text) + HMAC-SHA256(IV + cipher text).
	/// </summary>
	public static string Encrypt(string text)
	{
		if (m_encKey == null)
			SecurityInit();

		using (Aes aes = Aes.Create())
		{
			aes.Key = m_encKey;
			aes.GenerateIV();
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);

			byte[] data = new byte[IV_SIZE + cipher.Length + MAC_SIZE];
			aes.IV.CopyTo(data, 0);
			cipher.CopyTo(data, IV_SIZE);
			HMACSHA256.HashData(m_macKey, data.AsSpan(0, IV_SIZE + cipher.Length)).CopyTo(data, IV_SIZE + cipher.Length);
			return Convert.ToBase64String(data);
		}
	}

	/// <summary>
	/// Throws on text Encrypt did not make: not base64 (plain JSON), too short, or a MAC that does
	/// not match (damaged or edited).
	/// </summary>
	public static string Decrypt(string text)
	{
		if (m_encKey == null)
			SecurityInit();

		byte[] data = Convert.FromBase64String(text);
		int cipherSize = data.Length - IV_SIZE - MAC_SIZE;
		if (cipherSize <= 0)
			throw new CryptographicException("Invalid data");

		byte[] mac = HMACSHA256.HashData(m_macKey, data.AsSpan(0, IV_SIZE + cipherSize));
		if (!CryptographicOperations.FixedTimeEquals(mac, data.AsSpan(IV_SIZE + cipherSize)))
			throw new CryptographicException("Invalid data");

		using (Aes aes = Aes.Create())
		{
			aes.Key = m_encKey;
			byte[] plain = aes.DecryptCbc(data.AsSpan(IV_SIZE, cipherSize), data.AsSpan(0, IV_SIZE));
			return Encoding.UTF8.GetString(plain);
		}
	}

	/// <summary>
	/// Lower-case hex MD5 of the UTF-8 text, 32 characters.
	/// </summary>
	public static string MD5Sum(string text)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	#endregion

	#region display

	private static readonly string[] GOLD_UNITS = { "K", "M", "B", "T" };

	/// <summary>
	/// Short form of a gold amount: below 1000 as it is, then K, M, B, T with one decimal under
	/// 100 of the unit. 999 gives "999", 1250 "1.2K", 345678 "345K", 2000000 "2M", and past
	/// 999T the count of T is grouped: "1,234T".
	/// </summary>
	public static string ConvertGold(string gold)
	{
		BigInteger value = BigInteger.Parse(gold);
		if (value < 1000)
			return value.ToString();

		int unit = 0;
		BigInteger divisor = 1000;
		while (unit < GOLD_UNITS.Length - 1 && value >= divisor * 1000)
		{
			divisor *= 1000;
			unit++;
		}

		BigInteger whole = value / divisor;
		BigInteger tenth = (value % divisor) * 10 / divisor;
		if (whole >= 100 || tenth == 0)
			return whole.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + GOLD_UNITS[unit];
		return whole + "." + tenth + GOLD_UNITS[unit];
	}

	private static readonly string[] GRADE_NAMES = { "F", "E", "D", "C", "B", "A", "S", "SS", "SSS" };

	/// <summary>
	/// Grade 1 is "F" up to 9 "SSS" (weapons stop at 7 "S").
	/// </summary>
	public static string GradeToString(int grade)
	{
		if (grade < 1 || grade > GRADE_NAMES.Length)
			return grade.ToString();
		return GRADE_NAMES[grade - 1];
	}

	/// <summary>
	/// True with a chance of rate percent (0.01 % steps): 0 never, 100 always.
	/// </summary>
	public static bool IsPercentRate(float rate)
	{
		return UnityEngine.Random.Range(0, 10000) < (int)(rate * 100.0f);
	}

	#endregion

	#region prices

	// Pets and weapons: gold for selling, pet level-ups, enchants and mixes.
	public static int GradeToPrice(int grade) { return 100 * grade * grade; }
	public static int GradeToLevelUp(int grade) { return 200 * grade * grade; }
	public static int GradeToEnchantPrice(int grade) { return 500 * grade * grade; }
	public static int GradeToMixPrice(int grade) { return 1000 * grade * grade; }

	// Weapons: blue stones for a level-up and for the grade-up.
	public static int WeaponGradeToLevelUp(int grade) { return 5 * grade; }
	public static int WeaponGradeToUpgradePrice(int grade) { return 50 * grade; }

	/// <summary>
	/// Gold to raise equipment from level to level + 1: Price * (level + 1).
	/// </summary>
	public static BigInteger GetEquipmentUpPrice(int level, TableEquipment.Param param)
	{
		return new BigInteger(param.Price) * (level + 1);
	}

	/// <summary>
	/// Gold to raise a skill from level to level + 1: Price * (level + 1).
	/// </summary>
	public static BigInteger GetSkillUpPrice(int level, TableSkill.Param param)
	{
		return new BigInteger(param.Price) * (level + 1);
	}

	#endregion

	#region experience

	/// <summary>
	/// Experience for the next level: 20 at level 1, 10 more per level.
	/// </summary>
	public static int GetLevelUpExp()
	{
		return 20 + (Singleton<UserDataMgr>.Instance.m_db.userInfo.level - 1) * 10;
	}

	/// <summary>
	/// Experience per kill: 4 + floor.
	/// </summary>
	public static int GetDropExp()
	{
		return 4 + Singleton<UserDataMgr>.Instance.GetDungeonData().floor;
	}

	// No costume data exists, so costumes add no experience or rebirth blue stones.
	public static int GetCostumeRewardExp(int exp) { return 0; }
	public static int GetCostumeRewardBlueStone(int blueStone) { return 0; }

	#endregion

	#region hero

	private static int HeroLevel()
	{
		return Singleton<UserDataMgr>.Instance.m_db.userInfo.level - 1;
	}

	/// <summary>
	/// Sum of level * Stat over the stat rows of this type.
	/// </summary>
	private static float GetStat(TableStat.EType type)
	{
		float stat = 0.0f;
		foreach (TableStat.Param param in SingletonMono<TableMgr>.Instance.m_tableStat.m_list)
		{
			if (param.Type != type)
				continue;
			StatData data = Singleton<UserDataMgr>.Instance.m_db.FindStatData(param.Index);
			if (data != null)
				stat += data.level * param.Stat;
		}
		return stat;
	}

	public static int GetPlayerHp(TableHero.Param hero)
	{
		return hero.Hp + hero.HpUp * HeroLevel() + (int)GetStat(TableStat.EType.Hp);
	}

	public static int GetPlayerAtk(TableHero.Param hero)
	{
		return hero.Atk + hero.AtkUp * HeroLevel() + (int)GetStat(TableStat.EType.Atk);
	}

	public static int GetPlayerDef(TableHero.Param hero)
	{
		return hero.Def + hero.DefUp * HeroLevel() + (int)GetStat(TableStat.EType.Def);
	}

	public static int GetPlayerCriRate(TableHero.Param hero)
	{
		TableWeapon.Param weapon = GetEquipWeapon();
		return hero.CriRate + (int)GetStat(TableStat.EType.CriRate) + (weapon != null ? weapon.CriRate : 0);
	}

	public static float GetPlayerCriPower(TableHero.Param hero)
	{
		return hero.CriPower + GetStat(TableStat.EType.CriPower);
	}

	public static int GetPlayerEvade(TableHero.Param hero)
	{
		TableWeapon.Param weapon = GetEquipWeapon();
		return hero.Evade + (int)GetStat(TableStat.EType.EvadeRate) + (weapon != null ? weapon.EvadeRate : 0);
	}

	public static float GetPlayerMoveSpeed(TableHero.Param hero)
	{
		return hero.MoveSpeed * (1.0f + GetStat(TableStat.EType.RunSpeed) / 100.0f);
	}

	/// <summary>
	/// Extra power of a skill: its level * Atk plus the SkillPower stat.
	/// </summary>
	public static int GetPlayerSkillPower(TableHero.Param hero, string attackName)
	{
		int power = (int)GetStat(TableStat.EType.SkillPower);
		TableSkill.Param skill = SingletonMono<TableMgr>.Instance.m_tableSkill.Find(attackName);
		if (skill != null)
		{
			SkillData data = Singleton<UserDataMgr>.Instance.m_db.FindSkillData(skill.Index);
			if (data != null)
				power += data.level * skill.Atk;
		}
		return power;
	}

	#endregion

	#region equipment

	public static int GetItemAtk(int level, TableEquipment.Param param)
	{
		return level * param.Stat;
	}

	public static int GetItemDef(int level, TableEquipment.Param param)
	{
		return level * param.Stat;
	}

	/// <summary>
	/// Attack of all upgraded weapon-line equipment.
	/// </summary>
	public static int GetItemAtk()
	{
		return GetItemStat(TableEquipment.EType.Weapon);
	}

	/// <summary>
	/// Defence of all upgraded armor-line equipment.
	/// </summary>
	public static int GetItemDef()
	{
		return GetItemStat(TableEquipment.EType.Armor);
	}

	private static int GetItemStat(TableEquipment.EType type)
	{
		int stat = 0;
		foreach (ItemData data in Singleton<UserDataMgr>.Instance.m_db.itemDataList)
		{
			TableEquipment.Param param = SingletonMono<TableMgr>.Instance.m_tableEquipment.Find(data.index);
			if (param != null && param.Type == type)
				stat += data.level * param.Stat;
		}
		return stat;
	}

	#endregion

	#region weapon

	/// <summary>
	/// Level and enchant growth of weapons and pets: +10 % per level above 1, +20 % per enchant.
	/// </summary>
	private static float GrowRate(int level, int enchant)
	{
		return 1.0f + (level - 1) * 0.1f + enchant * 0.2f;
	}

	private static WeaponData GetEquipWeaponData()
	{
		foreach (WeaponData data in Singleton<UserDataMgr>.Instance.m_db.weaponDataList)
		{
			if (data.equip > 0)
				return data;
		}
		return null;
	}

	private static TableWeapon.Param GetEquipWeapon()
	{
		WeaponData data = GetEquipWeaponData();
		return data != null ? SingletonMono<TableMgr>.Instance.m_tableWeapon.Find(data.index) : null;
	}

	public static int GetWeaponAtk(WeaponData data)
	{
		TableWeapon.Param param = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find(data.index);
		return param != null ? (int)(param.Atk * GrowRate(data.level, data.enchant)) : 0;
	}

	public static int GetWeaponPetAtk(WeaponData data)
	{
		TableWeapon.Param param = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find(data.index);
		return param != null ? (int)(param.PetAtk * GrowRate(data.level, data.enchant)) : 0;
	}

	/// <summary>
	/// Attack of the equipped weapon, 0 without one.
	/// </summary>
	public static int GetWeaponAtk()
	{
		WeaponData data = GetEquipWeaponData();
		return data != null ? GetWeaponAtk(data) : 0;
	}

	/// <summary>
	/// Pet attack of the equipped weapon, 0 without one.
	/// </summary>
	public static int GetWeaponPetAtk()
	{
		WeaponData data = GetEquipWeaponData();
		return data != null ? GetWeaponPetAtk(data) : 0;
	}

	#endregion

	#region pet

	public static int GetPetHp(PetData data, TablePet.Param pet)
	{
		return (int)(pet.Hp * GrowRate(data.level, data.enchant));
	}

	public static int GetPetAtk(PetData data, TablePet.Param pet)
	{
		return (int)(pet.Atk * GrowRate(data.level, data.enchant)) + (int)GetStat(TableStat.EType.PetAtk);
	}

	public static int GetPetDef(PetData data, TablePet.Param pet)
	{
		return (int)(pet.Def * GrowRate(data.level, data.enchant));
	}

	public static int GetPetCriRate(PetData data, TablePet.Param pet)
	{
		return pet.CriRate + data.enchant;
	}

	public static float GetPetCriPower(TablePet.Param pet)
	{
		return pet.CriPower;
	}

	public static int GetPetEvadeRate(PetData data, TablePet.Param pet)
	{
		return pet.EvadeRate + data.enchant;
	}

	public static float GetPetMoveSpeed(TablePet.Param pet)
	{
		return pet.MoveSpeed * (1.0f + GetStat(TableStat.EType.PetRunSpeed) / 100.0f);
	}

	#endregion

	#region monster

	/// <summary>
	/// Floor growth of monsters: Hp +20 % and Atk +10 % per floor above 1.
	/// </summary>
	private static int Floor()
	{
		return Singleton<UserDataMgr>.Instance.GetDungeonData().floor - 1;
	}

	public static int GetMonsterHp(TableMonster.Param monster)
	{
		return (int)(monster.Hp * (1.0f + Floor() * 0.2f));
	}

	public static int GetMonsterAtk(TableMonster.Param monster)
	{
		return (int)(monster.Atk * (1.0f + Floor() * 0.1f));
	}

	public static int GetMonsterCriRate(TableMonster.Param monster)
	{
		return monster.CriRate;
	}

	public static int GetMonsterEvadeRate(TableMonster.Param monster)
	{
		return monster.EvadeRate;
	}

	#endregion
}

/*
 * Holds the player's saved progress as one Database object that JsonUtility turns into JSON, which
 * is encrypted and written inside a small binary wrapper under Application.persistentDataPath.
 * Load must run before Save will write anything, and SetData and GetData move the same encrypted
 * JSON in and out as a string. The remaining methods are helpers over m_db. One set picks the
 * active dungeon's record or top floor. Another turns the gold text into a BigInteger, counts
 * mission progress, works out the rebirth reward, and resets the daily ad and boss counters when
 * the date string changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using UnityEngine;


[Serializable]
public class UserData
{
    public int   exp;
    public int   level  = 1;
    /// <summary>
    /// Gold is kept as decimal text so it can go past the int range. The Gold property parses it on
    /// each access.
    /// </summary>
    public string gold      = "0";
    public int   blueStone;
    public int   luby;
    public int   key;
}

[Serializable]
public class DungeonData
{
    public int   floor      = 1;
    public int   killMonster;
}

[Serializable]
public class ItemData
{
    public int   index;
    public int   level;
}

[Serializable]
public class HeroData
{
    public int   index;
    public int   level      = 1;
}

[Serializable]
public class SkillData
{
    public int   index;
    public int   level;
}

[Serializable]
public class StatData
{
    public int   index;
    public int   level;
}

[Serializable]
public class MissionData
{
    public int   index;
    public int   count;
}

[Serializable]
public class PetData
{
    public int   index;
    public int   level      = 1;
    public int   enchant;
    public byte  equip;
    public bool  locked;
}

[Serializable]
public class WeaponData
{
    public int   index;
    public int   level      = 1;
    public int   enchant;
    public byte  equip;
    public bool  locked;
}

[Serializable]
public class OptionData
{
    public bool     sleepMode;
    public bool     bgmOn       = true;
    public bool     sfxOn       = true;
    public byte     frameRate   = 1;
}

/// <summary>
/// Root of everything saved. JsonUtility writes its public fields and the lists of [Serializable]
/// records.
/// </summary>
[Serializable]
public class Database
{
    public int      version     = 1;
    public string   language    = string.Empty;
    public bool     isTutorial;
    public string   today       = string.Empty;
    public int      heroIndex;
    public int      heroHp;
    public UserData userInfo    = new UserData();
    /// <summary>
    /// Progress for the two dungeons. The dungeon field below chooses which one GetDungeonData and
    /// the top-floor methods use.
    /// </summary>
    public DungeonData dungeonData = new DungeonData();
    public DungeonData dungeon2Data = new DungeonData();
    public int      dungeon     = 1;
    public List<ItemData>   itemDataList = new List<ItemData>();
    public List<HeroData>   heroDataList = new List<HeroData>();
    public List<SkillData>  skillDataList = new List<SkillData>();
    public List<StatData>   statDataList = new List<StatData>();
    public List<MissionData> missionDataList = new List<MissionData>();
    public List<PetData>    petDataList = new List<PetData>();
    public List<WeaponData> weaponDataList = new List<WeaponData>();
    /// <summary>
    /// Box records reuse the StatData shape and are looked up with FindBoxData.
    /// </summary>
    public List<StatData>   boxDataList = new List<StatData>();
    public OptionData       optionData = new OptionData();
    public int              petInvenSize = 20;
    public int              weaponInvenSize = 20;
    public float            unityAdsRemainTime;
    public float            unityAdsLubyRemainTime;
    public int              unityAdsCount;
    public int              unityAdsLubyCount;
    public int              topFloor;
    public int              topFloor2;
    public bool             removeAds;
    public string           month       = string.Empty;
    public int              bossCount;
    public List<string>     useCouponType = new List<string>();
    public bool             isNaverCoupon;
    public bool             isNaverCoupon500;
    public bool             isNaverCoupon777;
    public bool             isNaverCoupon1000;
    public bool             isNaverCoupon1111;
    public bool             isCouponLuby100;
    public bool             isCouponSpecial;
    public bool             isCouponSpecial2;
    public bool             isCouponSpecial4;
    public bool             isCouponSpecial5;

    /// <summary>
    /// Like the other Find methods, this is a linear scan that returns the first record with a
    /// matching index, or null when there is none.
    /// </summary>
    public ItemData FindItemData(int index)
    {
        for (int i = 0; i < itemDataList.Count; i++)
        {
            ItemData itemData = itemDataList[i];
            if (itemData.index == index)
            {
                return itemData;
            }
        }

        return null;
    }

    public HeroData FindHeroData(int index)
    {
        for (int i = 0; i < heroDataList.Count; i++)
        {
            HeroData heroData = heroDataList[i];
            if (heroData.index == index)
            {
                return heroData;
            }
        }

        return null;
    }

    public SkillData FindSkillData(int index)
    {
        for (int i = 0; i < skillDataList.Count; i++)
        {
            SkillData skillData = skillDataList[i];
            if (skillData.index == index)
            {
                return skillData;
            }
        }

        return null;
    }

    public StatData FindStatData(int index)
    {
        for (int i = 0; i < statDataList.Count; i++)
        {
            StatData statData = statDataList[i];
            if (statData.index == index)
            {
                return statData;
            }
        }

        return null;
    }

    public StatData FindBoxData(int index)
    {
        for (int i = 0; i < boxDataList.Count; i++)
        {
            StatData boxData = boxDataList[i];
            if (boxData.index == index)
            {
                return boxData;
            }
        }

        return null;
    }

    public MissionData FindMissionData(int index)
    {
        for (int i = 0; i < missionDataList.Count; i++)
        {
            MissionData missionData = missionDataList[i];
            if (missionData.index == index)
            {
                return missionData;
            }
        }

        return null;
    }

    public PetData FindPetData(int index)
    {
        for (int i = 0; i < petDataList.Count; i++)
        {
            PetData petData = petDataList[i];
            if (petData.index == index)
            {
                return petData;
            }
        }

        return null;
    }

    /// <summary>
    /// True when any stored mission has reached its table Size. Every stored mission's index is
    /// looked up in the mission table.
    /// </summary>
    public bool IsNewMission()
    {
        for (int i = 0; i < missionDataList.Count; i++)
        {
            MissionData userMission = missionDataList[i];
            TableMission.Param data = TableMgr.Instance.m_tableMission.Find(userMission.index);
            if (userMission.count >= data.Size)
            {
                return true;
            }
        }

        return false;
    }
}

public class UserDataMgr : Singleton<UserDataMgr>
{
    public bool     m_initData;
    public bool     m_isLoad;
    public bool     m_isLoadError;
    public Database m_db        = new Database();

    /// <summary>
    /// The save file sits in the app's persistent data folder.
    /// </summary>
    private string  m_dbFile    = Application.persistentDataPath + "/DarkWarrior.dat";
    private bool    m_isEncrypt = true;
    /// <summary>
    /// Missing file: m_db stays as it is, and m_isLoad still becomes true, so Save is allowed
    /// afterwards.
    /// </summary>
    public  string  m_version   = "0.0";

    public void Clear()
    {
        m_db = new Database();
    }

    public void Load()
    {
        if (File.Exists(m_dbFile))
        {
            // Any failure while reading, decrypting or parsing sets m_isLoadError and leaves m_db
            // as it was before the call.
            FileStream fs      = File.Open(m_dbFile, FileMode.OpenOrCreate);
            string loadData    = string.Empty;

            try
            {
                loadData = ReadSaveString(fs);

                if (m_isEncrypt)
                {
                    loadData = Func.Decrypt(loadData);
                }
                
                m_db = JsonUtility.FromJson<Database>(loadData);
            }
            catch (Exception e)
            {
                m_isLoadError = true;
            }

            fs.Close();
        }
        m_isLoad = true;
    }

    /// <summary>
    /// Saving before Load has run is refused, so a default Database can never overwrite the file
    /// before it has been read.
    /// </summary>
    public void Save()
    {
        if (m_isLoad == false)
        {
            return;
        }

        string json = string.Empty;

        try
        {
            json = JsonUtility.ToJson(m_db);

            if (m_isEncrypt)
            {
                json = Func.Encrypt(json);
            }

            // File.Create truncates any existing file, so each save fully replaces the previous
            // one.
            FileStream fs       = File.Create(m_dbFile);
            WriteSaveString(fs, json);
            fs.Close();
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Reads the layout that WriteSaveString produces. A wrong first byte or marker byte throws,
    /// which Load catches and records as a load error.
    /// </summary>
    private static string ReadSaveString(Stream stream)
    {
        BinaryReader reader = new BinaryReader(stream);
        if (reader.ReadByte() != 0)
        {
            throw new IOException("Invalid save data");
        }
        // Skips the four Int32 values written after the first byte, at 4 bytes each.
        reader.ReadBytes(16);
        if (reader.ReadByte() != 6)
        {
            throw new IOException("Invalid save data");
        }
        reader.ReadInt32();
        // ReadString reads a length-prefixed string, the same format BinaryWriter.Write(string)
        // produces. The single byte written after it is never read.
        return reader.ReadString();
    }

    private static void WriteSaveString(Stream stream, string value)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write((byte)0);
        writer.Write(1);
        writer.Write(-1);
        writer.Write(1);
        writer.Write(0);
        writer.Write((byte)6);
        writer.Write(1);
        writer.Write(value);
        writer.Write((byte)11);
        writer.Flush();
    }

    /// <summary>
    /// Empty or null input is ignored. Otherwise the data replaces m_db and is saved right away.
    /// </summary>
    public void SetData(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        if (m_isEncrypt)
        {
            try
            {
                json = Func.Decrypt(json);
            }
            catch (Exception e)
            {
                // If decryption fails, the text is parsed as plain JSON; Save still encrypts it,
                // as Load expects.
            }
        }

        m_db = JsonUtility.FromJson<Database>(json);
        Save();
    }

    public string GetData()
    {
        string json = JsonUtility.ToJson(m_db);

        if (m_isEncrypt)
        {
            json = Func.Encrypt(json);
        }

        return json;
    }

    /// <summary>
    /// Below floor 100 of the current dungeon there is no reward. Otherwise the reward is floor
    /// times floor over 150, plus 34, rounded down. For example, floor 150 gives 150 + 34 = 184,
    /// and floor 100 gives 66.67 + 34, which becomes 100.
    /// </summary>
    public int GetRebirthReward()
    {
        int floor = GetDungeonData().floor;
        if (floor < 100)
        {
            return 0;
        }

        float reward = floor * (floor / 150f);
        reward += 34;
        return Mathf.FloorToInt(reward);
    }

    
    /// <summary>
    /// Dungeon 2 uses the second record. Any other value, including 1, falls back to the first.
    /// </summary>
    public DungeonData GetDungeonData()
    {
        if (m_db.dungeon == 1)
        {
            return m_db.dungeonData;
        }
        else if (m_db.dungeon == 2)
        {
            return m_db.dungeon2Data;
        }

        return m_db.dungeonData;
    }

    public int GetDungeonTopFloor()
    {
        if (m_db.dungeon == 1)
        {
            return UserDataMgr.Instance.m_db.topFloor;
        }
        else if (m_db.dungeon == 2)
        {
            return UserDataMgr.Instance.m_db.topFloor2;
        }

        return UserDataMgr.Instance.m_db.topFloor;
    }

    /// <summary>
    /// For a dungeon value other than 1 or 2, nothing is stored, but posting is still checked.
    /// Scores are posted to a leaderboard only for dungeon 1, and on Android only for store types
    /// other than the two excluded ones.
    /// </summary>
    public void SetDungeonTopFloor(int floor)
    {
        if (m_db.dungeon == 1)
        {
            UserDataMgr.Instance.m_db.topFloor = floor;
        }
        else if (m_db.dungeon == 2)
        {
            UserDataMgr.Instance.m_db.topFloor2 = floor;
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            if (AppDef.STORE_TYPE != AppDef.EStore.SAMSUNG && AppDef.STORE_TYPE != AppDef.EStore.AMAZON && m_db.dungeon == 1)
            {
                AndroidPlayGameMgr.Instance.PostLeaderboard(floor);
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (m_db.dungeon == 1)
            {
                IOSMgr.Instance.PostLeaderboard(floor);
            }
        }
    }

    /// <summary>
    /// The setter stores the number as decimal text. For example, setting 12345 stores "12345".
    /// </summary>
    public BigInteger Gold
    {
        get { return BigInteger.Parse(m_db.userInfo.gold); }
        set { m_db.userInfo.gold = value.ToString(); }
    }

    /// <summary>
    /// The first call for an index creates a record with count 0 and then raises it to 1. Counts
    /// never go above the table's Size.
    /// </summary>
    public void AddMission(int index)
    {
        TableMission.Param data = TableMgr.Instance.m_tableMission.Find(index);
        MissionData userMission = UserDataMgr.Instance.m_db.FindMissionData(index);
        if (userMission == null)
        {
            userMission = new MissionData();
            userMission.index = index;
            userMission.count = 0;
            UserDataMgr.Instance.m_db.missionDataList.Add(userMission);
        }

        if (userMission.count < data.Size)
        {
            userMission.count += 1;
        }

        // The menu badge is updated on every call, so it shows as soon as the count reaches Size.
        bool newMission = UserDataMgr.Instance.m_db.IsNewMission();
        SingletonUi<GuiMenu>.Instance.NewActive(newMission);

        SingletonUi<GuiMission>.Instance.Refresh();
    }

    /// <summary>
    /// Any difference between today's date string and the saved one resets the daily ad counts, ad
    /// timers and boss count, then stores the new date.
    /// </summary>
    public void RefreshToday()
    {
        string today     = TimeMgr.Instance.GetToday();
        string savedDate = UserDataMgr.Instance.m_db.today;
        if (!today.Equals(savedDate))
        {
            UserDataMgr.Instance.m_db.today                = today;
            UserDataMgr.Instance.m_db.unityAdsCount        = 0;
            UserDataMgr.Instance.m_db.unityAdsLubyCount    = 0;
            UserDataMgr.Instance.m_db.unityAdsRemainTime   = 0f;
            UserDataMgr.Instance.m_db.unityAdsLubyRemainTime = 0f;
            UserDataMgr.Instance.m_db.bossCount = 0;
        }
    }
}

/*
 * Keeps the single player, the live monsters and the pets, and creates each one from a prefab that
 * AssetBundleMgr loads using the prefab name in its table row, placing it under this object.
 * Monsters and pets sit in separate lists: pets are never spawned at a point, never targeted and
 * never reported to the stage. FindTargetMonster picks the nearest live monster to the player.
 * DestroyMonster tells the current StageGame about each death and about the last one. TimeScale
 * passes a speed to every unit it holds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain stat holder: level starts at 1 and every other field starts at 0.
/// </summary>
public class HeroInfo
{
    public int level    = 1;
    public int hp;
    public int atk;
    public int def;
    public int criRate;
    public int exp;
}

public class MonsterInfo
{
    public int hp;
    public int atk;
    public int def;
    public int criRate;
}

public class UnitManager : SingletonMono<UnitManager>
{
    private Player m_player;
    /// <summary>
    /// Pets made by CreatePet go only here, so DestroyMonster and ClearMonster never remove them;
    /// DestroyPet does.
    /// </summary>
    private List<Monster> m_petList = new List<Monster>();
    public Player Player { get { return m_player; } set { m_player = value; } }

    private List<Monster>   m_monsterList = new List<Monster>();

    void Awake()
    {
    }

    /// <summary>
    /// Passes the same scale to the player, to every monster and to every pet. A missing player is
    /// skipped.
    /// </summary>
    public void TimeScale(float timeScale)
    {
        if (m_player!= null)
        {
            m_player.TimeScale(timeScale);
        }

        foreach (Monster monster in m_monsterList)
        {
            monster.TimeScale(timeScale);
        }

        foreach(Monster monster in m_petList)
        {
            monster.TimeScale(timeScale);
        }
    }

    /// <summary>
    /// Returns null when there is no player, or when every listed monster is a pet, dying or ended.
    /// </summary>
    public Monster FindTargetMonster()
    {
        if (m_player == null)
        {
            return null;
        }

        Vector3 playerPos = m_player.transform.position;
        Monster monster = null;

        foreach (Monster item in m_monsterList)
        {
            if (item.IsPet)
            {
                continue;
            }

            if (item.State == Unit.EState.Death || item.State == Unit.EState.End)
            {
                continue;
            }

            // The first candidate is taken as is. Later ones replace it only when strictly closer,
            // so on equal distance the earlier one in the list wins.
            if (monster == null)
            {
                monster = item;
            }
            else
            {
                float nearestDist = Vector3.Distance(playerPos, monster.transform.position);
                float itemDist = Vector3.Distance(playerPos, item.transform.position);
                if (nearestDist > itemDist)
                {
                    monster = item;
                }
            }
        }

        return monster;
    }

    /// <summary>
    /// Destroys every listed monster without the stage notifications that DestroyMonster sends.
    /// </summary>
    public void ClearMonster()
    {
        foreach (Monster item in m_monsterList)
        {
            GameObject.Destroy(item.gameObject);
        }
        m_monsterList.Clear();
    }

    /// <summary>
    /// The new player replaces m_player. An earlier player object stays in the scene unless
    /// DestroyPlayer ran first.
    /// </summary>
    public Player CreatePlayer(TableHero.Param heroData)
    {
        GameObject prefab = SingletonMono<AssetBundleMgr>.Instance.Load(heroData.Prefab, typeof(GameObject)) as GameObject;
        GameObject go     = GameObject.Instantiate(prefab);
        if (go != null)
        {
            Player player                 = go.GetComponent<Player>();
            // Uses the prefab's name so the instance does not keep Unity's "(Clone)" suffix.
            player.gameObject.name        = prefab.name;
            player.gameObject.SetActive(true);
            player.gameObject.transform.parent = transform;
            player.HeroData               = heroData;

            m_player                      = player;
            return player;
        }
        return null;
    }

    public void DestroyPlayer()
    {
        if (m_player != null)
        {
            GameObject.Destroy(m_player.gameObject);
            m_player = null;
        }
    }

    /// <summary>
    /// Unlike SpawnMonster, this does not call Spawn, so the caller has to place the pet.
    /// </summary>
    public Monster CreatePet(PetData userPetData, TablePet.Param petData)
    {
        GameObject prefab = SingletonMono<AssetBundleMgr>.Instance.Load(petData.Prefab, typeof(GameObject)) as GameObject;
        GameObject go = GameObject.Instantiate(prefab);
        if (go != null)
        {
            Monster monster = go.GetComponent<Monster>();
            monster.gameObject.name = prefab.name;
            monster.gameObject.SetActive(true);
            monster.gameObject.transform.parent = transform;
            monster.PetData = petData;
            monster.UserPetData = userPetData;
            m_petList.Add(monster);
            return monster;
        }
        return null;
    }

    public void DestroyPet()
    {
        for (int i = 0; i < m_petList.Count; i++)
        {
            GameObject.Destroy(m_petList[i].gameObject);
        }
        m_petList.Clear();
    }

    /// <summary>
    /// Places the monster at the spawn transform's position and rotation through Unit.Spawn before
    /// adding it to the list.
    /// </summary>
    public void SpawnMonster(TableMonster.Param monsterData, Transform tmSpawn)
    {
        GameObject prefab = SingletonMono<AssetBundleMgr>.Instance.Load(monsterData.Prefab, typeof(GameObject)) as GameObject;
        GameObject go = GameObject.Instantiate(prefab);
        if (go != null)
        {
            Monster monster = go.GetComponent<Monster>();
            monster.gameObject.name = prefab.name;
            monster.gameObject.SetActive(true);
            monster.gameObject.transform.parent = transform;
            monster.MonsterData = monsterData;
            monster.Spawn(tmSpawn.position, tmSpawn.rotation);
            m_monsterList.Add(monster);
        }
    }

    /// <summary>
    /// Acts only on monsters in the list, so a second call for the same monster, or a call for a
    /// pet, does nothing.
    /// </summary>
    public void DestroyMonster(Monster monster)
    {
        if (m_monsterList.Contains(monster))
        {
            GameObject.Destroy(monster.gameObject);
            // The monster is removed before the count check, so destroying the last monster brings
            // the count to 0 and triggers OnAllDeathMonster.
            m_monsterList.Remove(monster);
            if (SingletonMono<StageMgr>.Instance.CurrentStage != null)
            {
                StageGame gameStage = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;
                // Stage callbacks run only when the current stage is a StageGame; other stages get
                // no notice.
                if (gameStage != null)
                {
                    gameStage.OnDeathMonster();
                    if (m_monsterList.Count == 0)
                    {
                        gameStage.OnAllDeathMonster();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Depth-first search that checks the node itself before its children and returns the first
    /// match in child order, or null if nothing matches.
    /// </summary>
    public Transform FindChildByName(string name, Transform model)
    {
        if (model.name == name)
        {
            return model.transform;
        }
        foreach (Transform child in model)
        {
            Transform r = FindChildByName(name, child);
            if (r != null) return r;
        }
        return null;
    }
}

/*
 * Pools critical-hit popups. Play maps players and pets to type 1 and other monsters to type 2 and
 * ignores all other units. It then asks GetPool for an inactive popup of that type, and GetPool
 * instantiates and registers a new one when none is free. Stop halts every active popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageCriticalMgr : SingletonMono<DamageCriticalMgr>
{
    List<GuiDamageCritical> m_damageList = new List<GuiDamageCritical>();

    public void Play(Unit unit)
    {
		int type = 0;
        if (unit.GetComponent<Player>() != null)
        {
			type = 1;
        }
		else if (unit.GetComponent<Monster>() != null)
        {
            Monster monster = unit.GetComponent<Monster>();
			if(monster.IsPet)
			{
				type = 1;
			}
			else
			{
				type = 2;
			}
        }
		else
		{
			// Units that are neither Player nor Monster get no popup.
			return;
		}
		
        GuiDamageCritical pool = GetPool(type);
        if (pool == null)
            return;
		
        pool.Play(unit);
    }

    public void Stop()
    {
        for (int i = 0; i < m_damageList.Count; ++i)
        {
            GuiDamageCritical pool = m_damageList[i];
            // Only active popups are stopped; inactive ones are free for reuse.
            if (pool.gameObject.activeSelf)
                pool.Stop();
        }
    }

    void AddPool(GuiDamageCritical damage)
    {
        damage.gameObject.SetActive(false);
    }

    GuiDamageCritical GetPool(int type)
    {
        // A popup counts as free when its object is inactive and its Type matches.
        for (int i = 0; i < m_damageList.Count; ++i)
        {
            GuiDamageCritical damage = m_damageList[i];
            if (damage.gameObject.activeSelf == false && damage.Type == type)
                return damage;
        }

        GameObject go = null;
		if(type == 1)
		{
          	go = Instantiate(SingletonMono<AssetBundleMgr>.Instance.Load("Gui/GuiDamageCritical", typeof(GameObject))) as GameObject;
		}
		else if(type == 2)
		{
          	go = Instantiate(SingletonMono<AssetBundleMgr>.Instance.Load("Gui/GuiDamageCritical", typeof(GameObject))) as GameObject;
		}
		
        if (go == null)
            return null;

        // New popups start inactive and sit under this manager's object.
        go.SetActive(false);
        go.transform.parent = gameObject.transform;

        GuiDamageCritical guiDamage = null;
		guiDamage = go.GetComponent<GuiDamageCritical>();
        // Only objects that carry the component join the pool; otherwise null is returned and Play
        // shows nothing.
        if (guiDamage != null)
            m_damageList.Add(guiDamage);

        return guiDamage;
    }
}

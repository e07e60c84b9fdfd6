/*
 * Pools the floating damage numbers the way DamageCriticalMgr pools its popups: players and pets
 * use type 1, other monsters type 2, and GetPool reuses an inactive GuiDamageNumber of that type or
 * instantiates "Gui/GuiDamageNumber" under this manager. Stop hides every shown number.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageNumberMgr : SingletonMono<DamageNumberMgr>
{
	List<GuiDamageNumber> m_damageList = new List<GuiDamageNumber>();

	public void Play(Unit unit, int damage, bool isCritical)
	{
		int type = 0;
		if (unit.GetComponent<Player>() != null)
		{
			type = 1;
		}
		else if (unit.GetComponent<Monster>() != null)
		{
			type = unit.GetComponent<Monster>().IsPet ? 1 : 2;
		}
		else
		{
			return;
		}

		GuiDamageNumber pool = GetPool(type);
		if (pool == null)
			return;

		pool.Play(unit, damage, isCritical);
	}

	public void Stop()
	{
		for (int i = 0; i < m_damageList.Count; ++i)
		{
			if (m_damageList[i].gameObject.activeSelf)
				m_damageList[i].Stop();
		}
	}

	GuiDamageNumber GetPool(int type)
	{
		// A new number has Type 0 until its first Play, after which it is reused for that type.
		for (int i = 0; i < m_damageList.Count; ++i)
		{
			GuiDamageNumber damage = m_damageList[i];
			if (damage.gameObject.activeSelf == false && damage.Type == type)
				return damage;
		}

		GameObject go = Instantiate(SingletonMono<AssetBundleMgr>.Instance.Load("Gui/GuiDamageNumber", typeof(GameObject))) as GameObject;
		if (go == null)
			return null;

		go.SetActive(false);
		go.transform.parent = gameObject.transform;

		GuiDamageNumber guiDamage = go.GetComponent<GuiDamageNumber>();
		if (guiDamage != null)
			m_damageList.Add(guiDamage);

		return guiDamage;
	}
}

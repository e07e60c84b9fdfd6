/*
 * Pools the "miss" popups shown when a unit evades. The popup "Gui/GuiDamageMiss" floats like a
 * critical popup, so it carries a GuiDamageCritical and a label whose GuiLocalize key holds the miss
 * text. Play reuses an inactive popup or instantiates one under this manager; Stop hides them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageMissMgr : SingletonMono<DamageMissMgr>
{
	List<GuiDamageCritical> m_missList = new List<GuiDamageCritical>();

	public void Play(Unit unit)
	{
		GuiDamageCritical pool = GetPool();
		if (pool == null)
			return;

		pool.Play(unit);
	}

	public void Stop()
	{
		for (int i = 0; i < m_missList.Count; ++i)
		{
			if (m_missList[i].gameObject.activeSelf)
				m_missList[i].Stop();
		}
	}

	GuiDamageCritical GetPool()
	{
		for (int i = 0; i < m_missList.Count; ++i)
		{
			if (m_missList[i].gameObject.activeSelf == false)
				return m_missList[i];
		}

		GameObject go = Instantiate(SingletonMono<AssetBundleMgr>.Instance.Load("Gui/GuiDamageMiss", typeof(GameObject))) as GameObject;
		if (go == null)
			return null;

		go.SetActive(false);
		go.transform.parent = gameObject.transform;

		GuiDamageCritical miss = go.GetComponent<GuiDamageCritical>();
		if (miss != null)
			m_missList.Add(miss);

		return miss;
	}
}

/*
 * Pools the HP bars over units. Play reuses an inactive GuiHp, or instantiates "Gui/GuiHp" under
 * this manager, and starts it on the unit; the unit keeps the bar until the bar stops itself. Stop
 * stops every shown bar, which also tells each unit through OnStopHp.
 */
using UnityEngine;
using System.Collections.Generic;

public class HpMgr : SingletonMono<HpMgr>
{
	private List<GuiHp> m_hpList = new List<GuiHp>();

	#region public

	public GuiHp Play(Unit unit)
	{
		GuiHp hp = GetPool();
		if (hp == null)
			return null;

		hp.Play(unit);
		return hp;
	}

	public void Stop()
	{
		for (int i = 0; i < m_hpList.Count; ++i)
		{
			if (m_hpList[i].gameObject.activeSelf)
				m_hpList[i].Stop();
		}
	}

	#endregion public

	GuiHp GetPool()
	{
		for (int i = 0; i < m_hpList.Count; ++i)
		{
			if (m_hpList[i].gameObject.activeSelf == false)
				return m_hpList[i];
		}

		GameObject go = Instantiate(SingletonMono<AssetBundleMgr>.Instance.Load("Gui/GuiHp", typeof(GameObject))) as GameObject;
		if (go == null)
			return null;

		go.SetActive(false);
		go.transform.parent = gameObject.transform;

		GuiHp hp = go.GetComponent<GuiHp>();
		if (hp != null)
			m_hpList.Add(hp);

		return hp;
	}
}

/*
 * Pools effects by prefab path. Play reuses an inactive Effect of the row's Prefab, or instantiates
 * the prefab under this manager, and plays it at the point for the row's LifeTime, following the
 * given transform. Stop hides every effect, Clear destroys the pool, PreLoad makes one of each table
 * row ahead of time, and TimeScale sets the animation speed of every pooled effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectMgr : SingletonMono<EffectMgr>
{
	private List<Effect> m_effectList = new List<Effect>();
	private float m_timeScale = 1f;

	#region public

	public void Play(TableEffect.Param data, Vector3 pos, Transform parent)
	{
		Effect effect = GetPool(data.Prefab);
		if (effect == null)
			return;

		effect.TimeScale(m_timeScale);
		effect.Play(pos, parent, data.LifeTime);
	}

	public void Stop()
	{
		for (int i = 0; i < m_effectList.Count; ++i)
		{
			if (m_effectList[i] != null && m_effectList[i].gameObject.activeSelf)
				m_effectList[i].Stop();
		}
	}

	public void Clear()
	{
		for (int i = 0; i < m_effectList.Count; ++i)
		{
			if (m_effectList[i] != null)
				Destroy(m_effectList[i].gameObject);
		}
		m_effectList.Clear();
	}

	public void PreLoad()
	{
		foreach (TableEffect.Param data in SingletonMono<TableMgr>.Instance.m_tableEffect.m_list)
		{
			if (m_effectList.Find(e => e != null && e.Prefab == data.Prefab) == null)
				AddPool(data.Prefab);
		}
	}

	public void TimeScale(float timeScale)
	{
		m_timeScale = timeScale;
		for (int i = 0; i < m_effectList.Count; ++i)
		{
			if (m_effectList[i] != null)
				m_effectList[i].TimeScale(timeScale);
		}
	}

	#endregion public

	Effect GetPool(string prefab)
	{
		// Free means inactive and made from the same prefab.
		for (int i = 0; i < m_effectList.Count; ++i)
		{
			Effect effect = m_effectList[i];
			if (effect != null && effect.gameObject.activeSelf == false && effect.Prefab == prefab)
				return effect;
		}

		return AddPool(prefab);
	}

	Effect AddPool(string prefab)
	{
		Object asset = SingletonMono<AssetBundleMgr>.Instance.Load(prefab, typeof(GameObject));
		if (asset == null)
			return null;

		GameObject go = Instantiate(asset) as GameObject;
		go.SetActive(false);
		go.transform.parent = gameObject.transform;

		Effect effect = go.GetComponent<Effect>();
		if (effect == null)
			effect = go.AddComponent<Effect>();
		effect.Prefab = prefab;
		m_effectList.Add(effect);

		return effect;
	}
}

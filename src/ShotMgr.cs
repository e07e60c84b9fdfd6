/*
 * Pools shots by prefab path, the way EffectMgr pools effects. Play fires a Direct (Straight) shot
 * from start along the line from the given point through start, or a Homing shot after a target
 * unit; the shot carries its owner and the owner's current attack name. Stop hides every shot,
 * Clear destroys the pool, PreLoad makes one of each table row, TimeScale sets their animation speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShotMgr : SingletonMono<ShotMgr>
{
	private List<Shot> m_shotList = new List<Shot>();
	private float m_timeScale = 1f;

	#region public

	public void Play(TableShot.Param data, Unit owner, Vector3 start, Vector3 pos)
	{
		Shot shot = GetPool(data.Prefab);
		if (shot == null)
			return;

		// The callers pass the owner's own position, so the shot flies away from the owner.
		shot.TimeScale(m_timeScale);
		shot.Play(data, owner, start, start - pos, null);
	}

	public void Play(TableShot.Param data, Unit owner, Vector3 start, Unit target)
	{
		Shot shot = GetPool(data.Prefab);
		if (shot == null)
			return;

		// With no target it flies along the owner's facing.
		Vector3 dir = (target != null) ? target.Collider.transform.position - start : owner.transform.forward;
		shot.TimeScale(m_timeScale);
		shot.Play(data, owner, start, dir, target);
	}

	public void Stop()
	{
		for (int i = 0; i < m_shotList.Count; ++i)
		{
			if (m_shotList[i] != null && m_shotList[i].gameObject.activeSelf)
				m_shotList[i].Stop();
		}
	}

	public void Clear()
	{
		for (int i = 0; i < m_shotList.Count; ++i)
		{
			if (m_shotList[i] != null)
				Destroy(m_shotList[i].gameObject);
		}
		m_shotList.Clear();
	}

	public void PreLoad()
	{
		foreach (TableShot.Param data in SingletonMono<TableMgr>.Instance.m_tableShot.m_list)
		{
			if (m_shotList.Find(s => s != null && s.Prefab == data.Prefab) == null)
				AddPool(data.Prefab);
		}
	}

	public void TimeScale(float timeScale)
	{
		m_timeScale = timeScale;
		for (int i = 0; i < m_shotList.Count; ++i)
		{
			if (m_shotList[i] != null)
				m_shotList[i].TimeScale(timeScale);
		}
	}

	#endregion public

	Shot GetPool(string prefab)
	{
		for (int i = 0; i < m_shotList.Count; ++i)
		{
			Shot shot = m_shotList[i];
			if (shot != null && shot.gameObject.activeSelf == false && shot.Prefab == prefab)
				return shot;
		}

		return AddPool(prefab);
	}

	Shot AddPool(string prefab)
	{
		Object asset = SingletonMono<AssetBundleMgr>.Instance.Load(prefab, typeof(GameObject));
		if (asset == null)
			return null;

		GameObject go = Instantiate(asset) as GameObject;
		go.SetActive(false);
		go.transform.parent = gameObject.transform;

		// The prefab's trigger collider is a child; the Shot sits on the root.
		Shot shot = go.GetComponent<Shot>();
		if (shot == null)
			shot = go.AddComponent<Shot>();
		shot.Prefab = prefab;
		m_shotList.Add(shot);

		return shot;
	}
}

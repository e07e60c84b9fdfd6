/*
 * Pools effects by prefab path (PoolMgr). Play reuses an inactive Effect of the row's Prefab, or
 * instantiates the prefab under this manager, and plays it at the point for the row's LifeTime,
 * following the given transform. PreLoad makes one of each table row ahead of time.
 */
using UnityEngine;

public class EffectMgr : PoolMgr<EffectMgr, Effect>
{
	#region public

	public void Play(TableEffect.Param data, Vector3 pos, Transform parent)
	{
		Effect effect = GetPool(data.Prefab);
		if (effect == null)
			return;

		effect.Play(pos, parent, data.LifeTime);
	}

	public void PreLoad()
	{
		foreach (TableEffect.Param data in SingletonMono<TableMgr>.Instance.m_tableEffect.m_list)
		{
			PreLoad(data.Prefab);
		}
	}

	#endregion public
}

/*
 * Pools shots by prefab path (PoolMgr), as EffectMgr pools effects. Play fires a Direct (Straight)
 * shot from start along the line from the given point through start, or a Homing shot after a
 * target unit; the shot carries its owner and the owner's current attack name. PreLoad makes one
 * of each table row.
 */
using UnityEngine;

public class ShotMgr : PoolMgr<ShotMgr, Shot>
{
	#region public

	public void Play(TableShot.Param data, Unit owner, Vector3 start, Vector3 pos)
	{
		Shot shot = GetPool(data.Prefab);
		if (shot == null)
			return;

		// The callers pass the owner's own position, so the shot flies away from the owner.
		shot.Play(data, owner, start, start - pos, null);
	}

	public void Play(TableShot.Param data, Unit owner, Vector3 start, Unit target)
	{
		Shot shot = GetPool(data.Prefab);
		if (shot == null)
			return;

		// With no target it flies along the owner's facing.
		Vector3 dir = (target != null) ? target.Collider.transform.position - start : owner.transform.forward;
		shot.Play(data, owner, start, dir, target);
	}

	public void PreLoad()
	{
		foreach (TableShot.Param data in SingletonMono<TableMgr>.Instance.m_tableShot.m_list)
		{
			PreLoad(data.Prefab);
		}
	}

	#endregion public
}

/*
 * A projectile fired by a unit through ShotMgr. It starts at its start point and flies level along
 * the heading ShotMgr gives it (a Direct/Straight shot away from its owner); a Homing shot chases
 * its target's body until the target dies, then keeps its last heading. It hits through the trigger
 * collider of its prefab: Player and Monster find it with GetComponentInParent<Shot>() and read
 * Owner and AttackName. It moves on the "Game" clock, so menus pause it, and returns to the pool
 * (inactive) once its life time has passed.
 */
using UnityEngine;

public class Shot : PoolItem
{
	// Player reads Straight and Monster reads Direct for the same kind of shot.
	public enum EType
	{
		Direct,
		Homing,
		Straight = Direct,
	}

	private Unit m_owner;
	private string m_attackName;
	private Unit m_target;
	private Vector3 m_dir = Vector3.zero;
	private float m_speed;
	private float m_lifeTime;
	private float m_currentTime;

	#region public

	public Unit Owner { get { return m_owner; } }
	public string AttackName { get { return m_attackName; } }

	public void Play(TableShot.Param data, Unit owner, Vector3 start, Vector3 dir, Unit target)
	{
		m_owner = owner;
		m_attackName = owner.AttackName;
		m_target = target;
		m_speed = data.Speed;
		m_lifeTime = data.LifeTime;
		m_currentTime = 0f;

		// Level heading; the owner's facing when none is given.
		m_dir = dir;
		m_dir.y = 0f;
		if (m_dir.magnitude < 0.001f)
		{
			m_dir = owner.transform.forward;
			m_dir.y = 0f;
		}
		m_dir = m_dir.normalized;

		transform.position = start;
		transform.LookAt(start + m_dir);
		gameObject.SetActive(true);
	}

	public override void Stop()
	{
		m_target = null;
		base.Stop();
	}

	#endregion public

	private void Update()
	{
		float deltaTime = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");
		m_currentTime += deltaTime;
		if (m_currentTime > m_lifeTime)
		{
			Stop();
			return;
		}

		float step = m_speed * deltaTime;
		Vector3 pos = transform.position;
		if (m_target != null && m_target.State != Unit.EState.Death && m_target.State != Unit.EState.End)
		{
			Vector3 to = m_target.Collider.transform.position - pos;
			float distance = to.magnitude;
			if (distance <= step)
			{
				// Arrived: sits on the target's body until its life ends.
				transform.position = m_target.Collider.transform.position;
				return;
			}
			m_dir = to.normalized;
		}

		transform.position = pos + m_dir * step;
		transform.LookAt(transform.position + m_dir);
	}
}

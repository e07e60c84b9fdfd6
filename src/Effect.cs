/*
 * A visual effect instance: the "Effect/Targeting" marker and the effect prefabs EffectMgr plays.
 * Played at a point, it keeps its offset from the transform it was played on while that transform
 * lives, and hides itself (back to EffectMgr's pool) once its life time has passed on the "Game"
 * clock. A life time of 0, as on the targeting marker, keeps it until its owner hides it.
 */
using UnityEngine;

public class Effect : PoolItem
{
	private Transform m_parent;
	private Vector3 m_offset = Vector3.zero;
	private float m_lifeTime;
	private float m_currentTime;

	#region public

	public void Play(Vector3 pos, Transform parent, float lifeTime)
	{
		m_parent = parent;
		m_lifeTime = lifeTime;
		m_currentTime = 0f;

		transform.position = pos;
		transform.rotation = (parent != null) ? parent.rotation : Quaternion.identity;
		if (parent != null)
		{
			m_offset = pos - parent.position;
		}
		gameObject.SetActive(true);
	}

	public override void Stop()
	{
		m_parent = null;
		base.Stop();
	}

	#endregion public

	private void Update()
	{
		if (m_parent != null)
		{
			transform.position = m_parent.position + m_offset;
		}

		if (m_lifeTime <= 0f)
		{
			return;
		}

		m_currentTime += Singleton<TimeMgr>.Instance.GetDeltaTime("Game");
		if (m_currentTime > m_lifeTime)
		{
			Stop();
		}
	}
}

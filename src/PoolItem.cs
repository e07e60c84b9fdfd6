/*
 * A piece pooled by PoolMgr (an Effect, a Shot, an ItemDrop): the prefab it was made from, Stop
 * that hides it back into the pool, and TimeScale that sets the speed of the animators under it.
 */
using UnityEngine;

public class PoolItem : MonoBehaviour
{
	private string m_prefab;

	public string Prefab { get { return m_prefab; } set { m_prefab = value; } }

	public virtual void Stop()
	{
		gameObject.SetActive(false);
	}

	public void TimeScale(float timeScale)
	{
		foreach (Animator animator in GetComponentsInChildren<Animator>(true))
		{
			animator.speed = timeScale;
		}
	}
}

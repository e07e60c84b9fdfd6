/*
 * Base of the managers that pool pieces made from prefabs by path (EffectMgr, ShotMgr, ItemMgr),
 * the way DamageCriticalMgr pools its popups: an inactive piece of the same prefab is reused, else
 * the prefab is instantiated under the manager. Stop hides every piece, Clear destroys the pool, and
 * TimeScale sets the animation speed of every piece, now and for the ones made later.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolMgr<T, TItem> : SingletonMono<T> where T : MonoBehaviour where TItem : PoolItem
{
	private List<TItem> m_itemList = new List<TItem>();
	private float m_timeScale = 1f;

	#region public

	public void Stop()
	{
		for (int i = 0; i < m_itemList.Count; ++i)
		{
			if (m_itemList[i] != null && m_itemList[i].gameObject.activeSelf)
				m_itemList[i].Stop();
		}
	}

	public void Clear()
	{
		for (int i = 0; i < m_itemList.Count; ++i)
		{
			if (m_itemList[i] != null)
				Destroy(m_itemList[i].gameObject);
		}
		m_itemList.Clear();
	}

	public void TimeScale(float timeScale)
	{
		m_timeScale = timeScale;
		for (int i = 0; i < m_itemList.Count; ++i)
		{
			if (m_itemList[i] != null)
				m_itemList[i].TimeScale(timeScale);
		}
	}

	#endregion public

	// Makes one piece of the prefab ahead of time unless the pool has one.
	protected void PreLoad(string prefab)
	{
		if (m_itemList.Find(item => item != null && item.Prefab == prefab) == null)
			AddPool(prefab);
	}

	// Free means inactive and made from the same prefab.
	protected TItem GetPool(string prefab)
	{
		for (int i = 0; i < m_itemList.Count; ++i)
		{
			TItem item = m_itemList[i];
			if (item != null && item.gameObject.activeSelf == false && item.Prefab == prefab)
				return item;
		}

		return AddPool(prefab);
	}

	TItem AddPool(string prefab)
	{
		Object asset = SingletonMono<AssetBundleMgr>.Instance.Load(prefab, typeof(GameObject));
		if (asset == null)
			return null;

		GameObject go = Instantiate(asset) as GameObject;
		go.SetActive(false);
		go.transform.parent = gameObject.transform;

		// The piece's component sits on the prefab's root, or is added there.
		TItem item = go.GetComponent<TItem>();
		if (item == null)
			item = go.AddComponent<TItem>();
		item.Prefab = prefab;
		item.TimeScale(m_timeScale);
		m_itemList.Add(item);

		return item;
	}
}

/*
 * Pools the drops monsters leave. Play shows a drop of the row's Prefab at the point; after
 * DELAY_TIME of game time it flies to the player and, on reaching it, pays the row's Value: gold for
 * GoldDrop, blue stones for BlueDrop, then refreshes the menu. Stop hides every drop unpaid; PreLoad
 * makes one drop of each table row ahead of time.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemMgr : SingletonMono<ItemMgr>
{
	private class Drop
	{
		public GameObject go;
		public string prefab;
		public TableItem.Param data;
		public float time;
	}

	private const float DELAY_TIME = 0.5f;
	private const float FLY_SPEED = 15f;
	private const float PICK_DISTANCE = 0.5f;

	private List<Drop> m_dropList = new List<Drop>();

	#region public

	public void Play(TableItem.Param data, Vector3 pos)
	{
		Drop drop = GetPool(data.Prefab);
		if (drop == null)
			return;

		drop.data = data;
		drop.time = 0f;
		drop.go.transform.position = pos;
		drop.go.SetActive(true);
	}

	public void Stop()
	{
		for (int i = 0; i < m_dropList.Count; ++i)
		{
			m_dropList[i].go.SetActive(false);
		}
	}

	public void PreLoad()
	{
		foreach (TableItem.Param data in SingletonMono<TableMgr>.Instance.m_tableItem.m_list)
		{
			if (m_dropList.Find(d => d.prefab == data.Prefab) == null)
				AddPool(data.Prefab);
		}
	}

	#endregion public

	private void Update()
	{
		float deltaTime = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");
		Player player = SingletonMono<UnitManager>.Instance.Player;

		for (int i = 0; i < m_dropList.Count; ++i)
		{
			Drop drop = m_dropList[i];
			if (drop.go.activeSelf == false)
				continue;

			drop.time += deltaTime;
			if (drop.time < DELAY_TIME || player == null)
				continue;

			Vector3 to = player.Collider.transform.position - drop.go.transform.position;
			float step = FLY_SPEED * deltaTime;
			if (to.magnitude <= step + PICK_DISTANCE)
			{
				Pay(drop);
				continue;
			}
			drop.go.transform.position += to.normalized * step;
		}
	}

	void Pay(Drop drop)
	{
		drop.go.SetActive(false);

		if (drop.data.Name == "GoldDrop")
		{
			Singleton<UserDataMgr>.Instance.Gold += drop.data.Value;
		}
		else if (drop.data.Name == "BlueDrop")
		{
			Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone += drop.data.Value;
		}
		SingletonUi<GuiMenu>.Instance.RefreshUserData();
	}

	Drop GetPool(string prefab)
	{
		for (int i = 0; i < m_dropList.Count; ++i)
		{
			Drop drop = m_dropList[i];
			if (drop.go.activeSelf == false && drop.prefab == prefab)
				return drop;
		}

		return AddPool(prefab);
	}

	Drop AddPool(string prefab)
	{
		Object asset = SingletonMono<AssetBundleMgr>.Instance.Load(prefab, typeof(GameObject));
		if (asset == null)
			return null;

		GameObject go = Instantiate(asset) as GameObject;
		go.SetActive(false);
		go.transform.parent = gameObject.transform;

		Drop drop = new Drop();
		drop.go = go;
		drop.prefab = prefab;
		m_dropList.Add(drop);

		return drop;
	}
}

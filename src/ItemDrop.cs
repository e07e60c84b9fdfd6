/*
 * A drop shown by ItemMgr. After DELAY_TIME of game time it flies to the player and, on reaching
 * it, pays its row's Value: gold for GoldDrop, blue stones for BlueDrop, then refreshes the menu
 * and hides itself back into the pool.
 */
using UnityEngine;

public class ItemDrop : PoolItem
{
	private const float DELAY_TIME = 0.5f;
	private const float FLY_SPEED = 15f;
	private const float PICK_DISTANCE = 0.5f;

	private TableItem.Param m_data;
	private float m_time;

	public void Play(TableItem.Param data, Vector3 pos)
	{
		m_data = data;
		m_time = 0f;
		transform.position = pos;
		gameObject.SetActive(true);
	}

	private void Update()
	{
		float deltaTime = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");
		Player player = SingletonMono<UnitManager>.Instance.Player;

		m_time += deltaTime;
		if (m_time < DELAY_TIME || player == null)
			return;

		Vector3 to = player.Collider.transform.position - transform.position;
		float step = FLY_SPEED * deltaTime;
		if (to.magnitude <= step + PICK_DISTANCE)
		{
			Pay();
			return;
		}
		transform.position += to.normalized * step;
	}

	void Pay()
	{
		Stop();

		if (m_data.Name == "GoldDrop")
		{
			Singleton<UserDataMgr>.Instance.Gold += m_data.Value;
		}
		else if (m_data.Name == "BlueDrop")
		{
			Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone += m_data.Value;
		}
		SingletonUi<GuiMenu>.Instance.RefreshUserData();
	}
}

/*
 * Pools the drops monsters leave (PoolMgr). Play shows a drop of the row's Prefab at the point; the
 * drop (ItemDrop) then flies to the player and pays the row's Value. Stop hides every drop unpaid;
 * PreLoad makes one drop of each table row ahead of time.
 */
using UnityEngine;

public class ItemMgr : PoolMgr<ItemMgr, ItemDrop>
{
	#region public

	public void Play(TableItem.Param data, Vector3 pos)
	{
		ItemDrop drop = GetPool(data.Prefab);
		if (drop == null)
			return;

		drop.Play(data, pos);
	}

	public void PreLoad()
	{
		foreach (TableItem.Param data in SingletonMono<TableMgr>.Instance.m_tableItem.m_list)
		{
			PreLoad(data.Prefab);
		}
	}

	#endregion public
}

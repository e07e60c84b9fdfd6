/*
 * Shop list. Open refreshes the daily data and rebuilds the grid with one cell for each enabled
 * row in the shop table. Remove-ads rows appear only when not on iPhone, outside the ONE store, in
 * the free build, and while ads are still on. Clear recreates the cells, and Refresh then walks
 * the rows again, handing row data to the cells by position.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiShop : SingletonUi<GuiShop>
{
	[SerializeField] private UIGrid m_grid;
	[SerializeField] private GameObject m_gridItem;
	[SerializeField] private UIScrollView m_scrollView;

	public override void Open()
	{
		base.Open();
		SingletonMono<StageMgr>.Instance.ShowMenu( true );
		// The template cell is kept hidden so that only its clones are shown.
		m_gridItem.gameObject.SetActive( false );

		// Daily data is refreshed before the cells are filled.
		Singleton<UserDataMgr>.Instance.RefreshToday();
		Refresh();
	}

	public override void Close()
	{
		base.Close();
		SingletonMono<StageMgr>.Instance.ShowMenu( false );
	}

	private void Clear()
	{
		List<TableShop.Param> dataList = SingletonMono<TableMgr>.Instance.m_tableShop.m_list;

		List<Transform> transformList = null;

		transformList = m_grid.GetChildList();
		for(int i=0;i<transformList.Count;++i)
		{
			GameObject.DestroyImmediate( transformList[i].gameObject );
		}

		// Children are read again after DestroyImmediate, so cells are built only into an empty
		// grid.
		transformList = m_grid.GetChildList();
		if(transformList.Count == 0)
		{
			foreach(TableShop.Param data in dataList)
			{
				if(data.Enable == false)
				{
					continue;
				}

				if(data.Type == TableShop.ERewardType.RemoveAds)
				{
					if(Application.platform == RuntimePlatform.IPhonePlayer)
					{
						continue;
					}

					if(AppDef.STORE_TYPE == AppDef.EStore.ONE)
					{
						continue;
					}

					if(AppDef.FREE_VERSION == false)
					{
						continue;
					}

					if(Singleton<UserDataMgr>.Instance.m_db.removeAds)
					{
						continue;
					}
				}

				GameObject obj = GameObject.Instantiate(m_gridItem);

				if(obj == null)
				{
					continue;
				}

				GuiShop_GridItem gridItem = obj.GetComponent<GuiShop_GridItem>();
				gridItem.SetData(data);
				m_grid.AddChild(obj.transform);
				obj.transform.localScale = Vector3.one;
				obj.SetActive( true );
			}

			// The scroll view returns to its start after the rebuild.
			m_scrollView.ResetPosition();
		}
	}

	public void Refresh()
	{
		Clear();

		List<TableShop.Param> dataList = SingletonMono<TableMgr>.Instance.m_tableShop.m_list;
		List<Transform> transformList = m_grid.GetChildList();

		// i counts only the rows that are shown, so the filter here must match the one in Clear
		// for cell i to get the row it was built for.
		int i = 0;
		foreach(TableShop.Param data in dataList)
		{
			if(data.Enable == false)
			{
				continue;
			}

			if(data.Type == TableShop.ERewardType.RemoveAds)
			{
				if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
					continue;
				}

				if(AppDef.STORE_TYPE == AppDef.EStore.ONE)
				{
					continue;
				}

				if(AppDef.FREE_VERSION == false)
				{
					continue;
				}

				if(Singleton<UserDataMgr>.Instance.m_db.removeAds)
				{
					continue;
				}
			}
			
			GuiShop_GridItem gridItem = transformList[i].GetComponent<GuiShop_GridItem>();
			gridItem.SetData(data);
			++i;
		}
	}

	public void OnButton_Close()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		Close();
	}
}

/*
 * Shows every mission table row as a row in a scrolling grid. The rows are built once from a
 * hidden template and rebound to the table each time the panel opens or the language changes.
 * Opening and closing tell StageMgr that a menu is shown or gone.
 */
using UnityEngine;

public class GuiMission : SingletonUi<GuiMission>
{
	[SerializeField]
	UIGrid m_grid;

	[SerializeField]
	GameObject m_gridItem;

	[SerializeField]
	UIScrollView m_scrollView;

	public override void Open()
	{
		base.Open();
		SingletonMono<StageMgr>.Instance.ShowMenu(true);
		m_gridItem.gameObject.SetActive(false);

		Refresh();
	}

	public override void Close()
	{
		base.Close();
		SingletonMono<StageMgr>.Instance.ShowMenu(false);
	}

	/// <summary>
	/// Rows are created only while the grid is empty, one per table entry in table order, so later
	/// calls reuse them.
	/// </summary>
	void Clear()
	{
		var tableList = SingletonMono<TableMgr>.Instance.m_tableMission.m_list;
		var gridList = m_grid.GetChildList();
		if (gridList.Count == 0)
		{
			foreach (TableMission.Param tableItem in tableList)
			{
				GameObject gridObject = GameObject.Instantiate(m_gridItem);
				if (gridObject == null) { continue; }

				GuiMission_GridMission gridMission = gridObject.GetComponent<GuiMission_GridMission>();
				gridMission.SetData(tableItem);

				m_grid.AddChild(gridObject.transform);
				gridObject.transform.localScale = Vector3.one;
				gridObject.SetActive(true);
			}

			m_scrollView.ResetPosition();
		}
	}

	public void Refresh()
	{
		Clear();

		var tableList = SingletonMono<TableMgr>.Instance.m_tableMission.m_list;
		var gridList = m_grid.GetChildList();

		int nIndex = 0;
		foreach (TableMission.Param tableItem in tableList)
		{
			// Rows are matched to table entries by position, which relies on the grid's child
			// order following the creation order.
			GameObject gridObject = gridList[nIndex].gameObject;
			GuiMission_GridMission gridMission = gridObject.GetComponent<GuiMission_GridMission>();
			gridMission.SetData(tableItem);
			++nIndex;
		}
	}

	public void 		OnButton_Close()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		Close();
	}
}

/*
 * Drives the equipment upgrade window with Weapon and Armor tabs; each tab's grid, row template
 * and scroll view sit at the list index equal to its EType value. Open hides the templates and
 * refreshes. On the first refresh Clear builds one row per table entry of each type. Later
 * refreshes only rebind table data to the existing rows of the selected tab, in table order. Rows
 * call Refresh after an upgrade so that costs and unlocks update.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiItem : SingletonUi<GuiItem>
{
	/// <summary>
	/// The tab whose rows Refresh rebinds; only OnToggle_Type changes it.
	/// </summary>
	private TableEquipment.EType m_tabType;

	/// <summary>
	/// Indexed by casting EType to int, so list order must follow the enum values.
	/// </summary>
	[SerializeField] private List<UIGrid> m_grid = new List<UIGrid>();
	[SerializeField] private List<GameObject> m_gridItem = new List<GameObject>();
	[SerializeField] private List<UIScrollView> m_scrollView = new List<UIScrollView>();

	#region public

	private void Awake()
	{
		
	}

	public override void Open()
	{
		base.Open();

		SingletonMono<StageMgr>.Instance.ShowMenu(true);

		// 아이템 클론이 생성된 이후에 비활성화
		m_gridItem[(int)TableEquipment.EType.Weapon].gameObject.SetActive(false);
		// Clear activates each clone explicitly, so hiding the templates does not hide the rows.
		m_gridItem[(int)TableEquipment.EType.Armor].gameObject.SetActive(false);

		Refresh();
	}

	public override void Close()
	{
		base.Close();

		SingletonMono<StageMgr>.Instance.ShowMenu(false);
	}

	/// <summary>
	/// Builds rows only when the grid has no children; once built, later calls leave the grid
	/// unchanged.
	/// </summary>
	private void Clear(TableEquipment.EType eType)
	{
		List<TableEquipment.Param> list = SingletonMono<TableMgr>.Instance.m_tableEquipment.m_list;

		List<Transform> gridChildList = null;
		gridChildList = m_grid[(int)eType].GetChildList();

		if (gridChildList.Count == 0)
		{
			foreach (var param in list)
			{
				if (param.Type != eType)
					continue;

				{
					// Each row is cloned from the template for its type; a null clone is skipped.
					GameObject itemObj = Instantiate(m_gridItem[(int)eType]);
					if (itemObj == null)
						continue;

					GuiItem_GridItem item = itemObj.GetComponent<GuiItem_GridItem>();
					item.SetData(param);

					m_grid[(int)eType].AddChild(itemObj.transform);

					// Scale is reset after reparenting, and the clone is activated because its
					// template may already be hidden.
					itemObj.transform.localScale = Vector3.one;
					itemObj.SetActive(true);
				}
			}

			// Scrolls the list back to its start once the rows exist.
			m_scrollView[(int)eType].ResetPosition();
		}
	}

	public void Refresh()
	{
		Clear(TableEquipment.EType.Weapon);
		Clear(TableEquipment.EType.Armor);

		List<TableEquipment.Param> list = SingletonMono<TableMgr>.Instance.m_tableEquipment.m_list;

		// The n-th table entry of the tab's type is bound to the n-th child. With entries W0, A0,
		// W1 in the table, the weapon tab binds W0 to child 0 and W1 to child 1.
		List<Transform> gridChildList = m_grid[(int)m_tabType].GetChildList();
		int gridChildCount = 0;

		foreach (var param in list)
		{
			if (param.Type != m_tabType)
				continue;

			GuiItem_GridItem item = gridChildList[gridChildCount].GetComponent<GuiItem_GridItem>();
			item.SetData(param);

			++gridChildCount;
		}
	}

	/// <summary>
	/// Fires when a toggle turns on or off; only the toggle being switched on acts.
	/// </summary>
	public void OnToggle_Type(GameObject obj)
	{
		UIToggle toggle = obj.GetComponent<UIToggle>();
		if(toggle.value == false)
		{
			return;
		}

		// A name other than the two tab names falls back to Weapon; choosing the current tab again
		// does no refresh.
		TableEquipment.EType type = TableEquipment.EType.Weapon;
		if (toggle.name.Equals("TabWeapon"))
		{
			type = TableEquipment.EType.Weapon;
		}
		else if (toggle.name.Equals("TabArmor"))
		{
			type = TableEquipment.EType.Armor;
		}

		if (m_tabType == type)
		{
			return;
		}

		m_tabType = type;
		Refresh();
	}

	public void OnButton_Close()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		Close();
	}

	#endregion public
}

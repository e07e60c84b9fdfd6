/*
 * Lists every row of the weapon table as a grid of cells, covering all table weapons rather than
 * owned ones. Open calls Refresh, which destroys the old cells and clones the template
 * m_gridWeapon once per row.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiWeaponList : SingletonUi<GuiWeaponList>
{
	[SerializeField]
	private UIGrid			m_grid				= null;

	[SerializeField]
	private GameObject		m_gridWeapon		= null;

	[SerializeField]
	private UIScrollView	m_scrollView		= null;

	public override void Open()
	{
		base.Open();

		Refresh();
	}

	public override void Close()
	{
		base.Close();
	}

	public void Refresh()
	{
		// The template is hidden so it does not show in the grid itself; each clone is activated
		// after being added.
		m_gridWeapon.SetActive(false);

		List<Transform> children = m_grid.GetChildList();
		for (int i = 0; i < children.Count; i++) {
			// Old cells are destroyed at once, before new ones are added, so each refresh starts
			// from an empty grid.
			DestroyImmediate(children[i].gameObject);
		}

		foreach (TableWeapon.Param data in TableMgr.Instance.m_tableWeapon.m_list) {
			GameObject obj = GameObject.Instantiate(m_gridWeapon);
			if (obj == null) {
				continue;
			}

			GuiWeaponList_GridWeapon grid = obj.GetComponent<GuiWeaponList_GridWeapon>();
			if (grid != null) {
				grid.Clear();
				grid.SetData(data);
			}

			// Scale is reset to one after parenting to the grid.
			m_grid.AddChild(obj.transform);
			obj.SetActive(true);
			obj.transform.localScale = Vector3.one;
		}
	}
}

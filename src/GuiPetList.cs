/*
 * Catalog list of every pet in the pet table, not only owned ones. Each Open rebuilds the grid,
 * cloning a hidden template cell for every table row and filling it through GuiPetList_GridPet.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiPetList : SingletonUi<GuiPetList>
{
	[SerializeField] private UIGrid m_grid;
	[SerializeField] private GameObject m_gridPet;
	[SerializeField] private UIScrollView m_scrollView;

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
		// The template stays inactive so only its clones appear.
		m_gridPet.SetActive( false );

		List<Transform> transformList = m_grid.GetChildList();
		for(int i=0;i<transformList.Count;++i)
		{
			GameObject.DestroyImmediate( transformList[i].gameObject );
		}

		foreach(TablePet.Param petData in SingletonMono<TableMgr>.Instance.m_tablePet.m_list)
		{
			GameObject gridPetObj = GameObject.Instantiate(m_gridPet);
			if(gridPetObj == null)
			{
				continue;
			}

			GuiPetList_GridPet gridpet = gridPetObj.GetComponent<GuiPetList_GridPet>();
			if(gridpet != null)
			{
				gridpet.Clear();
				gridpet.SetData( petData );
			}

			m_grid.AddChild( gridPetObj.transform );
			gridPetObj.SetActive( true );
			// Scale is reset after AddChild reparents the clone, so the cell keeps its template
			// size.
			gridPetObj.transform.localScale = Vector3.one;
		}
	}
}

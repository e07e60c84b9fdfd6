/*
 * Lists a multi-draw result. SetData sizes a grid to the result count by cloning a hidden template
 * slot, clears every slot, then fills the slots in the list's order. The grid only grows, so slots
 * left over from a longer earlier list stay cleared.
 */
using UnityEngine;
using System.Collections.Generic;

// <summary>
// GuiWeaponGachaResult10
// </summary>
public class GuiWeaponGachaResult10 : SingletonUi<GuiWeaponGachaResult10> {
	#region Member Variable
	[SerializeField]
	private UIGrid m_grid = null;
	[SerializeField]
	private GameObject m_gridPet = null;
	[SerializeField]
	private UIScrollView m_scrollView = null;
	#endregion

	#region Member Function
	public override void Open() {
		base.Open();
	}
	public override void Close() {
		base.Close();
	}
	public void SetData( List<WeaponData> resultWeaponList ) {
		// Clones copy the template's inactive state, which is why each new slot is activated after
		// it is added.
		m_gridPet.SetActive( false );
		
		// 슬롯 갯수 동일하게
		List<Transform> listTransform = m_grid.GetChildList();
		if( listTransform.Count != resultWeaponList.Count ) {
			// 만들어 주자
			for( int i = 0; i < resultWeaponList.Count - listTransform.Count; i++ ) {
				GameObject obj = Instantiate( m_gridPet );
				if( obj == null ) {
					continue;
				}

				GuiWeapon_GridWeapon script = obj.GetComponent<GuiWeapon_GridWeapon>();
				if( script != null ) {
					script.Clear();
				}
				m_grid.AddChild( obj.transform );
				obj.SetActive( true );
				obj.transform.localScale = Vector3.one;
			}
		}
		
		// 슬롯 비우기
		listTransform = m_grid.GetChildList();
		for( int i = 0; i < listTransform.Count; i++ ) {
			GuiWeapon_GridWeapon script = listTransform[i].GetComponent<GuiWeapon_GridWeapon>();
			if( script != null ) {
				script.Clear();
			}
		}
		
		// 인벤 데이터 배치
		int index = 0;
		listTransform = m_grid.GetChildList();

		// Index advances only when a slot has the grid script, so results fill consecutive
		// scripted slots in list order.
		for( int i = 0; i < resultWeaponList.Count; i++ ) {
			WeaponData userData = resultWeaponList[i];
			TableWeapon.Param tableData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find( userData.index );

			GuiWeapon_GridWeapon script = listTransform[index].GetComponent<GuiWeapon_GridWeapon>();
			if( script != null ) {
				script.SetData( userData );
				index += 1;
			}
		}
	}
	#endregion
}

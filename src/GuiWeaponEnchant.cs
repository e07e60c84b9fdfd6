/*
 * Upgrades a chosen weapon for gold. SetDataDest picks the weapon and triggers Refresh, which
 * shows its grade-based price and sizes a grid to the weapon inventory size. OnButton_Enchant checks
 * the enchant cap and the gold balance, spends the gold and raises the weapon's enchant. It then
 * refreshes this panel, the weapon menu and the weapon info panel so every view shows the new
 * values.
 */
using UnityEngine;
using System.Collections.Generic;

// <summary>
// GuiWeaponEnchant
// </summary>
public class GuiWeaponEnchant : SingletonUi<GuiWeaponEnchant> {
	#region Member Variable
	[SerializeField]
	private UIGrid m_grid = null;
	[SerializeField]
	private GameObject m_gridPet = null;
	[SerializeField]
	private UIScrollView m_scrollView = null;
	[SerializeField]
	private GuiPetInfoEnchant_GridItem m_destPet = null;
	[SerializeField]
	private GuiPetInfoEnchant_GridItem m_materialPet = null;

	[SerializeField]
	private UILabel m_labelPrice = null;

	/// <summary>
	/// Weapon being upgraded; Refresh's candidate loop and OnButton_Enchant both read it, so
	/// SetDataDest must set it first.
	/// </summary>
	private WeaponData m_userWeaponDataDest = null;
	private List<WeaponData> m_userWeaponDataMaterialList = new List<WeaponData>();
	#endregion

	#region Member Function
	public override void Open() {
		base.Open();
	}
	public override void Close() {
		base.Close();
	}
	public void SetDataDest( WeaponData userWeaponData ) {
		m_userWeaponDataDest = userWeaponData;
		Refresh();
	}
	public void SetDataMaterial( WeaponData userWeaponData ) {
		// 더이상 필요없음.
	}
	public void Clear() {
		m_destPet.Clear();
		m_materialPet.Clear();
		m_userWeaponDataDest = null;
		m_userWeaponDataMaterialList.Clear();
	}
	public void Refresh() {
		m_gridPet.SetActive( false );

		m_destPet.Clear();
		m_materialPet.Clear();

		if( m_userWeaponDataDest != null ) {
			TableWeapon.Param destWeapon = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find( m_userWeaponDataDest.index );
			// The price depends only on grade, so every weapon of one grade costs the same to
			// upgrade.
			int gold = Func.GradeToEnchantPrice( destWeapon.Grade );
			m_labelPrice.text = Func.ConvertGold( gold.ToString() );
		}

		int petDataCount = Singleton<UserDataMgr>.Instance.m_db.petDataList.Count;
		int weaponInvenSize = Singleton<UserDataMgr>.Instance.m_db.weaponInvenSize;

		// 그리드 갯수 맞추자.
		List<Transform> listTransform = m_grid.GetChildList();
		// Clones of the hidden template are added until the grid reaches weaponInvenSize; extra
		// slots are never removed.
		if( listTransform.Count != weaponInvenSize ) {
			for( int i = 0; i < weaponInvenSize - listTransform.Count; i++ ) {
				GameObject obj = Instantiate( m_gridPet );
				if( obj == null ) {
					continue;
				}

				GuiPetInfoEnchant_GridItem script = obj.GetComponent<GuiPetInfoEnchant_GridItem>();
				if( script != null ) {
					script.Clear();
				}
				m_grid.AddChild( obj.transform );
				obj.SetActive( true );
				obj.transform.localScale = Vector3.one;
			}
		}

		// 클리어
		listTransform = m_grid.GetChildList();
		for( int i = 0; i < listTransform.Count; i++ ) {
			GuiPetInfoEnchant_GridItem script = listTransform[i].GetComponent<GuiPetInfoEnchant_GridItem>();
			if( script != null ) {
				script.Clear();
			}
		}

		// 인벤 아이템 출력
		int index = 0;
		listTransform = m_grid.GetChildList();

		for( int i = 0; i < Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Count; i++ ) {
			WeaponData userData = Singleton<UserDataMgr>.Instance.m_db.weaponDataList[i];
			// Equipped weapons and the weapon being upgraded are left out of the candidates.
			if( userData.equip > 0 || userData == m_userWeaponDataDest ) {
				// 착용중 또는 강화재료됨.
				continue;
			}

			TableWeapon.Param destWeaponData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find( m_userWeaponDataDest.index );
			TableWeapon.Param gridWeaponData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find( userData.index );

			// Only weapons of the target's grade count. Index advances once per counted weapon, so
			// listTransform must hold at least that many slots.
			if( destWeaponData.Grade != gridWeaponData.Grade ) {
				// 등급 다름.
				continue;
			}

			GuiPetInfoEnchant_GridItem script = listTransform[index].GetComponent<GuiPetInfoEnchant_GridItem>();
			if( script != null ) {
				index += 1;
			}
		}
	}
	public void OnButton_Enchant() {
		Singleton<GuiMgr>.Instance.Button_Sound();

		TableWeapon.Param destWeapon = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find( m_userWeaponDataDest.index );
		// At the cap the message box appears and no gold is spent.
		if( m_userWeaponDataDest.enchant >= destWeapon.MaxEnchant ) {
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText( "pet_levelup_max" );
			SingletonUi<GuiMsgBox>.Instance.Open( message, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty );

			return;
		}

		int gold = Func.GradeToEnchantPrice( destWeapon.Grade );
		// For example, a price of 500 with 400 gold shows the not-enough-gold message and changes
		// nothing.
		if( gold > Singleton<UserDataMgr>.Instance.Gold ) {
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText( "shop_not_gold" );
			SingletonUi<GuiMsgBox>.Instance.Open( message, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty );
			return;
		}

		// All Check
		Singleton<UserDataMgr>.Instance.Gold -= gold;
		// The menu's currency display is refreshed right after the deduction so it matches the new
		// balance.
		SingletonUi<GuiMenu>.Instance.RefreshUserData();

		m_userWeaponDataDest.enchant += 1;

		Refresh();

		SingletonUi<GuiWeapon>.Instance.Refresh();
		SingletonUi<GuiWeaponInfo>.Instance.Refresh();
	}
	#endregion
}

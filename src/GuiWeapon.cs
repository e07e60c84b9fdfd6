/*
 * Shows the weapon menu: one grid slot per inventory space, a slot counter, and the equipped
 * weapon with its grade, level, lock mark and a preview model. Refresh rebuilds the grid from the
 * saved weapon list and equips any entry whose equip is above zero through SetData. SetData clears
 * the previous equip flag, so only one weapon stays marked. SetEquip hands the prefab to the
 * player and spawns the preview. Other panels call Refresh after they change the list.
 */
using UnityEngine;
using System.Collections.Generic;

// <summary>
// GuiWeapon
// </summary>
public class GuiWeapon : SingletonUi<GuiWeapon> {
	#region Member Variable
	[SerializeField]
	private UIGrid m_grid = null;
	[SerializeField]
	private GameObject m_gridWeapon = null;
	[SerializeField]
	private UIScrollView m_scrollView = null;
	[SerializeField]
	private UILabel m_labelSlotSize = null;

	[SerializeField]
	private UILabel m_labelGrade = null;
	[SerializeField]
	private UILabel m_labelEnchant = null;
	[SerializeField]
	private UILabel m_labelLevel = null;
	[SerializeField]
	private GameObject m_objLocked = null;
	[SerializeField]
	private Transform m_weaponSpawn = null;

	private WeaponData m_userWeaponData = null;
	private TableWeapon.Param m_weaponData = null;
	private GameObject m_weapon = null;
	/// <summary>
	/// Prefab path given to the player when no weapon is equipped; no preview model is spawned for
	/// it.
	/// </summary>
	private string m_default = "Weapon/scythe";
	#endregion

	#region Member Function
	public override void Open() {
		base.Open();

		SingletonMono<StageMgr>.Instance.ShowMenu( true );

		Refresh();
	}
	public override void Close() {
		base.Close();

		SingletonMono<StageMgr>.Instance.ShowMenu( false );
	}
	public void Refresh() {
		// The template stays hidden so only its clones appear. Clones copy this inactive state, so
		// each one is activated after it is added.
		m_gridWeapon.SetActive( false );

		// 슬롯 갯수 확인
		int slotInven = Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Count;
		int maxSlot = Singleton<UserDataMgr>.Instance.m_db.weaponInvenSize;
		// With 5 weapons and 20 inventory spaces, the label reads 5/20.
		m_labelSlotSize.text = string.Format( "{0}/{1}", slotInven, maxSlot );

		// 슬롯 갯수 동일하게
		List<Transform> listTransform = m_grid.GetChildList();
		// The grid only grows here; if it already has more slots than the inventory size, none are
		// removed.
		if( listTransform.Count != maxSlot ) {
			// 만들어 주자
			for( int i = 0; i < maxSlot - listTransform.Count; i++ ) {
				GameObject obj = Instantiate( m_gridWeapon );
				if( obj == null ) {
					continue;
				}

				GuiPet_GridPet script = obj.GetComponent<GuiPet_GridPet>();
				if( script != null ) {
					script.Clear( i );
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

		listTransform = m_grid.GetChildList();
		for( int i = 0; i < listTransform.Count; i++ ) {
			GuiWeapon_GridWeapon script = listTransform[i].GetComponent<GuiWeapon_GridWeapon>();
			if( script != null ) {
				// Slot i shows weapon i of the saved list; slots past the end of the list stay
				// cleared.
				if( i < Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Count ) {
					WeaponData userData = Singleton<UserDataMgr>.Instance.m_db.weaponDataList[i];
					script.SetData( userData );
					if( userData.equip > 0 ) {
						SetData( userData );
					}
				}
			}
		}

		// If no entry was equipped, now or earlier, the player falls back to the default prefab.
		if( m_userWeaponData == null ) {
			SetData( null );
		}
	}
	private void SetEquip( TableWeapon.Param weaponData ) {
		string prefab = string.Empty;
		if( weaponData == null ) {
			prefab = m_default;
		}else {
			prefab = weaponData.Prefab;
		}

		Player player = SingletonMono<UnitManager>.Instance.Player;
		// The player always receives a prefab, including the default one, but the preview below is
		// spawned only for a table weapon.
		player.ChangeWeapon( prefab );

		if( weaponData != null ) {
			GameObject load = SingletonMono<AssetBundleMgr>.Instance.Load( prefab, typeof( GameObject ) ) as GameObject;
			GameObject obj = Instantiate( load );
			if( obj != null ) {
				// Unity appends (Clone) to instantiated names; copying the loaded name keeps the
				// preview named like its prefab.
				obj.name = load.name;
				obj.SetActive( true );
				obj.transform.parent = m_weaponSpawn;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale = Vector3.one;
				m_weapon = obj;
			}
		}
	}
	/// <summary>
	/// The old weapon's equip flag is cleared first, so passing a different weapon moves the mark,
	/// and passing the same weapon sets its flag back to 1.
	/// </summary>
	public void SetData( WeaponData userWeaponData ) {
		// Equip reset
		if( m_userWeaponData != null ) {
			m_userWeaponData.equip = 0;
		}

		if( m_weapon != null ) {
			// The old preview is removed before SetEquip spawns a new one, so m_weaponSpawn holds
			// at most one model.
			DestroyImmediate( m_weapon );
			m_weapon = null;
		}

		if( userWeaponData == null ) {
			// 미착용
			m_userWeaponData = null;
			m_weaponData = null;

			SetEquip( null );

			m_labelGrade.gameObject.SetActive( false );
			m_labelLevel.gameObject.SetActive( false );
			m_labelEnchant.gameObject.SetActive( false );
			m_objLocked.SetActive( false );

			return;
		}

		userWeaponData.equip = 1;

		m_userWeaponData = userWeaponData;
		m_weaponData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find( m_userWeaponData.index );

		SetEquip( m_weaponData );

		m_labelGrade.gameObject.SetActive( true );
		m_labelLevel.gameObject.SetActive( true );
		m_objLocked.SetActive( m_userWeaponData.locked );

		// Level text uses the table's MaxLevel, so a level 3 weapon with MaxLevel 30 shows
		// LV.3/30.
		m_labelLevel.text = string.Format( "LV.{0}/{1}", m_userWeaponData.level, m_weaponData.MaxLevel );
		m_labelGrade.text = Func.GradeToString( m_weaponData.Grade );
	}
	public void OnButton_Weapon() {
		Singleton<GuiMgr>.Instance.Button_Sound();

		if( m_userWeaponData == null ) {
			return;
		}

		SingletonUi<GuiWeaponInfo>.Instance.Open();
		SingletonUi<GuiWeaponInfo>.Instance.SetData( m_userWeaponData );
	}
	public void OnButton_WeaponList() {
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonUi<GuiWeaponList>.Instance.Open();
	}
	public void OnButton_WeaponGacha() {
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonUi<GuiWeaponGacha>.Instance.Open();
	}
	public void OnButton_WeaponSlotAdd() {
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonUi<GuiWeaponSlotAdd>.Instance.Open();
	}
	#endregion
}

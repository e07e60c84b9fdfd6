/*
 * Shows one drawn weapon: its grade text and a preview model loaded from the weapon's prefab and
 * placed at m_spawn, replacing any model from an earlier draw.
 */
using UnityEngine;

// <summary>
// GuiWeaponGachaResult
// </summary>
public class GuiWeaponGachaResult : SingletonUi<GuiWeaponGachaResult> {
	#region Member Variable
	[SerializeField]
	private UILabel m_labelGrade = null;
	[SerializeField]
	private Transform m_spawn = null;

	private GameObject m_weapon = null;
	private TableWeapon.Param m_weaponData = null;
	#endregion

	#region Member Function
	public override void Open() {
		base.Open();
	}
	public override void Close() {
		base.Close();
	}
	public void SetData( TableWeapon.Param weaponData ) {
		m_weaponData = weaponData;

		m_labelGrade.gameObject.SetActive( true );
		m_labelGrade.text = Func.GradeToString( m_weaponData.Grade );

		// Destroying the previous model first keeps a single preview under m_spawn across repeated
		// draws.
		if( m_weapon != null ) {
			DestroyImmediate( m_weapon );
			m_weapon = null;
		}

		// 로드
		GameObject load = SingletonMono<AssetBundleMgr>.Instance.Load( m_weaponData.Prefab, typeof( GameObject ) ) as GameObject;
		GameObject obj = Instantiate( load );
		if( obj != null ) {
			// Copying the loaded name drops the (Clone) suffix Unity adds to instantiated objects.
			obj.name = load.name;
			obj.SetActive( true );
			obj.transform.parent = m_spawn;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;

			m_weapon = obj;
		}
	}
	#endregion
}

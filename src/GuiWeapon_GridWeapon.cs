/*
 * One cell in the owned-weapon grid: it shows icon, grade, level and the equip and lock marks for
 * a WeaponData, and a tap opens GuiWeaponInfo for it. Clear resets both data fields and hides the
 * labels; SetData fills them, and the null check on m_userWeaponData lets a cleared cell ignore
 * taps.
 */
using UnityEngine;

public class GuiWeapon_GridWeapon : MonoBehaviour
{
	[SerializeField]
	private UITexture	m_texIcon			= null;
	[SerializeField]
	private UILabel		m_labelGrade		= null;
	[SerializeField]
	private UILabel		m_labelEnchant		= null;
	[SerializeField]
	private UILabel		m_labelLevel		= null;
	[SerializeField]
	private GameObject	m_objEquip			= null;
	[SerializeField]
	private GameObject	m_objLocked			= null;

	private WeaponData	m_userWeaponData	= null;
	private TableWeapon.Param	m_weaponData		= null;

	public void Clear()
	{
		m_userWeaponData = null;
		m_weaponData = null;

		m_texIcon.mainTexture = null;
		m_labelGrade.gameObject.SetActive(false);
		m_labelLevel.gameObject.SetActive(false);
		m_labelEnchant.gameObject.SetActive(false);

		// The equip and lock marks may be unassigned on the prefab, so both are null-checked here
		// and in SetData.
		if (m_objEquip != null) {
			m_objEquip.SetActive(false);
		}
		if (m_objLocked != null) {
			m_objLocked.SetActive(false);
		}
	}

	public void SetData(WeaponData userWeaponData)
	{
		m_userWeaponData = userWeaponData;
		m_weaponData = TableMgr.Instance.m_tableWeapon.Find(m_userWeaponData.index);
		// An index with no table row returns here, leaving icon and labels as they were while the
		// data is stored.
		if (m_weaponData == null) {
			return;
		}

		m_texIcon.mainTexture = Singleton<GuiMgr>.Instance.GetTexture(m_weaponData.Icon);
		m_labelGrade.gameObject.SetActive(true);
		m_labelLevel.gameObject.SetActive(true);

		if (m_objEquip != null) {
			if (m_userWeaponData.equip > 0) {
				m_objEquip.SetActive(true);
			}
			else {
				m_objEquip.SetActive(false);
			}
		}

		if (m_objLocked != null) {
			m_objLocked.SetActive(m_userWeaponData.locked);
		}

		m_labelLevel.text = string.Format("LV.{0}/{1}", m_userWeaponData.level, m_weaponData.MaxLevel);
		m_labelGrade.text = Func.GradeToString(m_weaponData.Grade);
	}

	/// <summary>
	/// 무기 정보
	/// </summary>
	public void OnButton_Weapon()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}

		SingletonUi<GuiWeaponInfo>.Instance.Open();
		SingletonUi<GuiWeaponInfo>.Instance.SetData(m_userWeaponData);
	}
}

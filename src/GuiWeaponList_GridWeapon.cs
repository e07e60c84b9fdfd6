/*
 * One catalogue grid cell: GuiWeaponList calls Clear then SetData with a table row, and a tap
 * opens GuiWeaponListInfo for that row.
 */
using UnityEngine;

public class GuiWeaponList_GridWeapon : MonoBehaviour
{
	[SerializeField]
	private UITexture	m_texIcon		= null;
	[SerializeField]
	private UILabel		m_labelGrade	= null;

	private TableWeapon.Param	m_weaponData	= null;

	public void Clear()
	{
		m_texIcon.mainTexture = null;
		m_labelGrade.gameObject.SetActive(false);
	}

	public void SetData(TableWeapon.Param weaponData)
	{
		m_weaponData = weaponData;

		m_texIcon.mainTexture = Singleton<GuiMgr>.Instance.GetTexture(m_weaponData.Icon);
		m_labelGrade.gameObject.SetActive(true);
		m_labelGrade.text = Func.GradeToString(m_weaponData.Grade);
	}

	/// <summary>
	/// 무기 정보
	/// </summary>
	public void OnButton_Weapon()
	{
		// Open is called before SetData, so the info panel is active when it is filled.
		SingletonUi<GuiWeaponListInfo>.Instance.Open();
		SingletonUi<GuiWeaponListInfo>.Instance.SetData(m_weaponData);
	}
}

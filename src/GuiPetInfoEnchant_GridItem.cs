/*
 * One pet slot in the enchant screen's grid, also used for the target and material panels. Clear
 * empties the slot and hides its labels, SetData fills the icon, grade, level and enchant from the
 * pet's table row, and tapping a filled slot makes its pet the enchant material.
 */
using UnityEngine;

public class GuiPetInfoEnchant_GridItem : MonoBehaviour
{
	[SerializeField]
	UITexture m_texIcon;
	[SerializeField]
	UILabel m_labelGrade;
	[SerializeField]
	UILabel m_labelEnchant;
	[SerializeField]
	UILabel m_labelLevel;
	[SerializeField]
	GameObject m_objSelect;

	PetData m_userPetData;
	TablePet.Param m_petData;

	public void Clear()
	{
		m_userPetData = null;
		m_petData = null;
		
		m_texIcon.mainTexture = null;
		m_labelGrade.gameObject.SetActive(false);
		m_labelLevel.gameObject.SetActive(false);
		m_labelEnchant.gameObject.SetActive(false);

		if(m_objSelect != null)
			m_objSelect.SetActive(false);
	}

	public void SetData(PetData userPetData)
	{	
		m_userPetData = userPetData;
		m_petData = TableMgr.Instance.m_tablePet.Find(m_userPetData.index);
		
		// An index missing from the table stores the pet but leaves the icon and labels as they
		// were.
		if(m_petData == null)
			return;
		
		m_texIcon.mainTexture = GuiMgr.Instance.GetTexture(m_petData.Icon);
		m_labelGrade.gameObject.SetActive(true);
		m_labelLevel.gameObject.SetActive(true);
		m_labelEnchant.gameObject.SetActive(true);
		
		m_labelLevel.text = string.Format("LV.{0}/{1}", m_userPetData.level, m_petData.MaxLevel);
		m_labelEnchant.text = string.Format("+{0}/{1}", m_userPetData.enchant, m_petData.MaxEnchant);
		m_labelGrade.text = Func.GradeToString(m_petData.Grade);
	}

	public void TeamInMode(bool teamIn)
	{
		if(m_objSelect != null)
			m_objSelect.SetActive(teamIn);
	}

	//--------------

	public void OnButton_Pet()
	{
		GuiMgr.Instance.Button_Sound();

		// Empty slots ignore taps.
		if(m_userPetData == null)
			return;

		SingletonUi<GuiPetInfoEnchant>.Instance.SetDataMaterial(m_userPetData);
	}
}

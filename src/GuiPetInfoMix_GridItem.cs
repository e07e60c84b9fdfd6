/*
 * One slot in the mix screen's grid and in its target and material panels. It matches the enchant
 * slot, except that a tap makes its pet the mix material. Clear hides the labels and icon, and
 * SetData fills them from the pet's table row.
 */
using UnityEngine;

public class GuiPetInfoMix_GridItem : MonoBehaviour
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

	/// <summary>
	/// Toggles the selection marker, which may be absent from the prefab.
	/// </summary>
	public void TeamInMode(bool teamIn)
	{
		if(m_objSelect != null)
			m_objSelect.SetActive(teamIn);
	}

	//--------------

	public void OnButton_Pet()
	{
		GuiMgr.Instance.Button_Sound();

		// Tapping an empty slot does nothing; otherwise the pet becomes the material with no
		// further check here.
		if(m_userPetData == null)
			return;

		SingletonUi<GuiPetInfoMix>.Instance.SetDataMaterial(m_userPetData);
	}
}

/*
 * One cell in the merge pet picker grid. It shows an owned pet's icon, grade, level and enchant
 * against the pet table's maximums, and a tap hands that pet to GuiPetInfoMix as the merge
 * material. The owner calls Clear, then SetData, and TeamInMode switches the optional select
 * marker.
 */
using UnityEngine;

public class GuiPetInfoMix_GridItem : MonoBehaviour 
{
	[SerializeField] private UITexture m_texIcon;
	[SerializeField] private UILabel m_labelGrade;
	[SerializeField] private UILabel m_labelEnchant;
	[SerializeField] private UILabel m_labelLevel;
	[SerializeField] private GameObject m_objSelect;

	private PetData m_userPetData = null;
	private TablePet.Param m_petData = null;

	public void Clear()
	{
		m_userPetData = null;
		m_petData = null;

		m_texIcon.mainTexture = null;
		m_labelGrade.gameObject.SetActive( false );
		m_labelLevel.gameObject.SetActive(false);
		m_labelEnchant.gameObject.SetActive (false);
		if (m_objSelect != null)
		{
			m_objSelect.SetActive( false );
		}
	}

	public void SetData(PetData userPetData)
	{
		// The pet is stored before the table lookup, so a pet whose index is missing from the
		// table keeps its earlier look but still answers taps.
		m_userPetData = userPetData;
		m_petData = SingletonMono<TableMgr>.Instance.m_tablePet.Find( m_userPetData.index );
		if(m_petData == null)
		{
			return;
		}

		m_texIcon.mainTexture = Singleton<GuiMgr>.Instance.GetTexture( m_petData.Icon );
		m_labelGrade.gameObject.SetActive( true );
		m_labelLevel.gameObject.SetActive(true);
		m_labelEnchant.gameObject.SetActive(true);
		// Example: level 3 of max 10 and enchant 2 of max 5 show as LV.3/10 and +2/5.
		m_labelLevel.text = string.Format("LV.{0}/{1}", m_userPetData.level, m_petData.MaxLevel);
		m_labelEnchant.text = string.Format("+{0}/{1}", m_userPetData.enchant, m_petData.MaxEnchant);
		m_labelGrade.text = Func.GradeToString( m_petData.Grade );
	}

	public void TeamInMode(bool teamIn)
	{
		if(m_objSelect != null)
		{
			m_objSelect.SetActive( teamIn );
		}
	}

	public void OnButton_Pet()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		// A cell with no pet only plays the button sound.
		if(m_userPetData == null)
		{
			return;
		}
		SingletonUi<GuiPetInfoMix>.Instance.SetDataMaterial( m_userPetData );
	}
}

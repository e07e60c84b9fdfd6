/*
 * Catalog list cell that shows a table pet's icon and grade. A tap opens GuiPetListInfo, then
 * passes it this pet.
 */
using UnityEngine;

public class GuiPetList_GridPet : MonoBehaviour 
{
	[SerializeField] private UITexture m_texIcon;
	[SerializeField] private UILabel m_labelGrade;

	private TablePet.Param m_petData = null;

	public void Clear()
	{
		m_texIcon.mainTexture = null;
		m_labelGrade.gameObject.SetActive( false );
	}

	public void SetData(TablePet.Param petData)
	{
		m_petData = petData;
		m_texIcon.mainTexture = Singleton<GuiMgr>.Instance.GetTexture( m_petData.Icon );
		m_labelGrade.gameObject.SetActive( true );
		m_labelGrade.text = Func.GradeToString( m_petData.Grade );
	}

	public void OnButton_Pet()
	{
		// Open runs before SetData, so the panel is active when it is filled.
		SingletonUi<GuiPetListInfo>.Instance.Open();
		SingletonUi<GuiPetListInfo>.Instance.SetData( m_petData );
	}
}

/*
 * One equip slot cell on the pet screen, tied to GuiPet's team-in mode. When GuiPet has a pet
 * waiting to join the team, the cell's select marker is on, and a tap places that pet here. This
 * unequips whatever pet the slot held and updates the running stage's team. Outside that mode, a
 * tap opens the pet's info panel. Clear must run first, since it sets the slot number used as the
 * equip value.
 */
using UnityEngine;

public class GuiPet_GridPet : MonoBehaviour 
{
	[SerializeField] private UITexture m_texIcon;
	[SerializeField] private UILabel m_labelGrade;
	[SerializeField] private UILabel m_labelEnchant;
	[SerializeField] private UILabel m_labelLevel;
	[SerializeField] private GameObject m_objEquip;
	[SerializeField] private GameObject m_objSelect;
	[SerializeField] private GameObject m_objLocked;

	private PetData m_userPetData = null;
	private TablePet.Param m_petData = null;
	private int m_index;

	public void Clear(int index)
	{
		// Slots are numbered from 1 because equip 0 means not equipped. Cell index 0 writes equip
		// 1, and index 2 writes 3.
		m_index = index + 1;
		m_userPetData = null;
		m_petData = null;

		m_texIcon.mainTexture = null;
		m_labelGrade.gameObject.SetActive( false );
		m_labelLevel.gameObject.SetActive(false);
		m_labelEnchant.gameObject.SetActive (false);
		if(m_objEquip != null)
		{
			m_objEquip.SetActive( false );
		}
		if(m_objSelect != null)
		{
			m_objSelect.SetActive( false );
		}
		if(m_objLocked != null)
		{
			m_objLocked.SetActive(false);
		}
	}

	public void SetData(PetData userPetData)
	{
		// Replacing a pet sets the previous one to equip 0 and takes it out of the current game
		// stage's team before the new pet fills the slot.
		if(m_userPetData != null)
		{
			m_userPetData.equip = 0;

			StageGame stageGame = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;
			if(stageGame != null)
			{
				stageGame.TeamOutPet( m_userPetData );
			}
		}

		m_userPetData = userPetData;
		m_petData = SingletonMono<TableMgr>.Instance.m_tablePet.Find( m_userPetData.index );
		if(m_petData == null)
		{
			return;
		}

		m_texIcon.mainTexture = Singleton<GuiMgr>.Instance.GetTexture( m_petData.Icon );
		m_labelGrade.gameObject.SetActive( true );
		m_labelLevel.gameObject.SetActive(true);
		m_labelEnchant.gameObject.SetActive (true);
		if(m_objEquip != null)
		{
			if(m_userPetData.equip > 0)
			{
				m_objEquip.SetActive( true );
			}
			else
			{
				m_objEquip.SetActive( false );
			}

		}
		if(m_objLocked != null)
		{
			m_objLocked.SetActive(m_userPetData.locked);
		}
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

		if(m_objSelect != null && m_objSelect.activeSelf)
		{
			// The waiting pet gets this slot's number. Then SetData evicts the old occupant,
			// team-in mode ends and the pet screen redraws, and only after that does the stage add
			// the pet to its team.
			PetData userPetData = SingletonUi<GuiPet>.Instance.TeamUserPetData;
			userPetData.equip = (byte)m_index;
			SetData( userPetData );
			SingletonUi<GuiPet>.Instance.TeamInMode(null);
			SingletonUi<GuiPet>.Instance.Refresh();

			StageGame stageGame = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;
			if(stageGame != null)
			{
				stageGame.TeamInPet( userPetData );
			}
			return;
		}

		// Any other tap cancels team-in mode before opening the info panel.
		SingletonUi<GuiPet>.Instance.TeamInMode(null);

		if(m_userPetData == null)
		{
			return;
		}
		SingletonUi<GuiPetInfo>.Instance.Open();
		SingletonUi<GuiPetInfo>.Instance.SetData( m_userPetData );
	}
}

/*
 * Lets the player raise a pet's enchant by one by using up another owned pet of the same grade and
 * paying the grade's enchant price. SetDataDest fixes the target. Refresh then fills a grid, grown
 * to petInvenSize slots, with every other pet that is not in the team and shares the target's
 * grade, and tapping a slot calls SetDataMaterial. OnButton_Enchant checks the cap, the material
 * and the gold, then removes the material from petDataList and refreshes this screen, the pet list
 * and the info screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiPetInfoEnchant : SingletonUi<GuiPetInfoEnchant>
{
	[SerializeField]
	UIGrid m_grid;
	[SerializeField]
	GameObject m_gridPet;
	[SerializeField]
	UIScrollView m_scrollView;

	[SerializeField]
	GuiPetInfoEnchant_GridItem m_destPet;
	[SerializeField]
	GuiPetInfoEnchant_GridItem m_materialPet;

	[SerializeField]
	UILabel m_labelPrice;
	
	/// <summary>
	/// Target pet, the same object shown in GuiPetInfo; it must be set before Refresh fills the
	/// grid.
	/// </summary>
	PetData m_userPetDataDest;
	/// <summary>
	/// Chosen pet to consume. It is null until a grid slot is tapped, and null again after a
	/// successful enchant.
	/// </summary>
	PetData m_userPetDataMaterial;

	public override void Open()
	{
		base.Open();
	}
	
	public override void Close()
	{
		base.Close();
	}

	public void SetDataDest(PetData userPetData)
	{
		m_userPetDataDest = userPetData;
		m_destPet.SetData(userPetData);
		
		Refresh();
	}

	public void SetDataMaterial(PetData userPetData)
	{
		m_userPetDataMaterial = userPetData;
		m_materialPet.SetData(userPetData);
	}

	public void Clear()
	{
		m_destPet.Clear();
		m_materialPet.Clear();

		m_userPetDataDest = null;
		m_userPetDataMaterial = null;
	}
	
	public void Refresh()
	{
		// The template item is hidden; only its copies appear in the grid.
		m_gridPet.SetActive(false);

		m_destPet.Clear();
		m_materialPet.Clear();

		if(m_userPetDataDest != null)
		{
			m_destPet.SetData(m_userPetDataDest);
			TablePet.Param paramGrade = TableMgr.Instance.m_tablePet.Find(m_userPetDataDest.index);
			int price = Func.GradeToEnchantPrice(paramGrade.Grade);
			m_labelPrice.text = Func.ConvertGold(price.ToString());
		}
		
		if(m_userPetDataMaterial != null)
		{
			m_materialPet.SetData(m_userPetDataMaterial);
		}
		
		//total size
		int dataSize = UserDataMgr.Instance.m_db.petDataList.Count;
		int invenSize = UserDataMgr.Instance.m_db.petInvenSize;
		
		//instance
		List<Transform> gridItemList = m_grid.GetChildList();
		// Only grows the grid: with 20 inventory slots and 15 children, 5 copies of m_gridPet are
		// added. Extra children are never removed.
		if(gridItemList.Count != invenSize)
		{
			for(int i=0; i<invenSize - gridItemList.Count; i++)
			{
				GameObject instanceData = Object.Instantiate(m_gridPet);
				if( instanceData == null )
					continue;
				
				GuiPetInfoEnchant_GridItem gridItem = instanceData.GetComponent<GuiPetInfoEnchant_GridItem>();
				if( gridItem != null )
				{
					gridItem.Clear();
				}
				
				m_grid.AddChild(instanceData.transform);
				instanceData.SetActive(true);
				instanceData.transform.localScale = Vector3.one;
			}
		}

		//clear
		gridItemList = m_grid.GetChildList();
		for(int i=0; i<gridItemList.Count; i++)
		{
			GuiPetInfoEnchant_GridItem gridItem = gridItemList[i].GetComponent<GuiPetInfoEnchant_GridItem>();
			if( gridItem != null )
			{
				gridItem.Clear();
			}
		}
		
		//set
		int listIndex = 0;
		gridItemList = m_grid.GetChildList();

		// Candidates fill slots from the first one in list order, skipping team pets, the target
		// itself and pets of another grade.
		for(int i=0; i<UserDataMgr.Instance.m_db.petDataList.Count; i++)
		{
			PetData userPetData = UserDataMgr.Instance.m_db.petDataList[i];
			
			if(userPetData.equip > 0 || userPetData == m_userPetDataDest)
				continue;
			
			TablePet.Param paramDest = TableMgr.Instance.m_tablePet.Find(m_userPetDataDest.index);
			TablePet.Param paramPet = TableMgr.Instance.m_tablePet.Find(userPetData.index);
			if(paramDest.Grade != paramPet.Grade)
				continue;
			
			GuiPetInfoEnchant_GridItem gridItem = gridItemList[listIndex].GetComponent<GuiPetInfoEnchant_GridItem>();
			
			if( gridItem != null )
			{
				gridItem.SetData(userPetData);
				listIndex ++;
			}
		}
	}

	public void OnButton_Enchant()
	{
		GuiMgr.Instance.Button_Sound();

		TablePet.Param paramGrade = TableMgr.Instance.m_tablePet.Find(m_userPetDataDest.index);
		if(m_userPetDataDest.enchant >= paramGrade.MaxEnchant)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_levelup_max");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);
			
			return;
		}

		if(m_userPetDataMaterial == null)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_enchant_material_select");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);

			return;
		}

		int cost = Func.GradeToEnchantPrice(paramGrade.Grade);
		if ( cost > UserDataMgr.Instance.Gold)
		{
			string textMsg = TableMgr.Instance.m_tableText.GetText("shop_not_gold");
			SingletonUi<GuiMsgBox>.Instance.Open(textMsg, GuiMsgBox.EType.Ok);
			
			return;
		}
		
		UserDataMgr.Instance.Gold -= cost;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();

		// Example: enchant 2 of MaxEnchant 5 becomes 3 and the material leaves petDataList. At 5
		// of 5 the first check refuses.
		if(UserDataMgr.Instance.m_db.petDataList.Contains(m_userPetDataMaterial))
		{	
			UserDataMgr.Instance.m_db.petDataList.Remove(m_userPetDataMaterial);
			m_userPetDataMaterial = null;
		}

		m_userPetDataDest.enchant++;
		// Refresh rebuilds the grid so the consumed pet disappears. The other two screens show the
		// same changed PetData.
		Refresh();

		SingletonUi<GuiPet>.Instance.Refresh();
		SingletonUi<GuiPetInfo>.Instance.Refresh();
	}
}

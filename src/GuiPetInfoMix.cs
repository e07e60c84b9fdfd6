/*
 * Fuses two maxed pets of one grade into a random pet of the next grade. It works like the enchant
 * screen: SetDataDest fixes the target, Refresh fills a grid sized to petInvenSize with eligible
 * material, and tapping a slot calls SetDataMaterial. OnButton_Mix checks grade, level, enchant,
 * material and gold, then removes both pets from petDataList. Summon adds a new pet one grade
 * higher and shows it in GuiPetGachaResult before this screen and the info screen close.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiPetInfoMix : SingletonUi<GuiPetInfoMix>
{
	[SerializeField]
	UIGrid m_grid;
	[SerializeField]
	GameObject m_gridPet;
	[SerializeField]
	UIScrollView m_scrollView;

	[SerializeField]
	GuiPetInfoMix_GridItem m_destPet;
	[SerializeField]
	GuiPetInfoMix_GridItem m_materialPet;

	[SerializeField]
	UILabel m_labelPrice;
	
	/// <summary>
	/// Target pet; the mix consumes it just like the material.
	/// </summary>
	PetData m_userPetDataDest;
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
		m_gridPet.SetActive(false);
		
		m_destPet.Clear();
		m_materialPet.Clear();
		
		if(m_userPetDataDest != null)
		{
			m_destPet.SetData(m_userPetDataDest);
			TablePet.Param paramGrade = TableMgr.Instance.m_tablePet.Find(m_userPetDataDest.index);
			// The price shown is the mix price of the target's grade, the same amount OnButton_Mix
			// charges.
			int price = Func.GradeToMixPrice(paramGrade.Grade);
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
		// Only adds copies of the template up to petInvenSize; a larger grid is left as it is.
		if(gridItemList.Count != invenSize)
		{
			for(int i=0; i<invenSize - gridItemList.Count; i++)
			{
				GameObject instanceData = Object.Instantiate(m_gridPet);
				if( instanceData == null )
					continue;
				
				GuiPetInfoMix_GridItem gridItem = instanceData.GetComponent<GuiPetInfoMix_GridItem>();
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
			GuiPetInfoMix_GridItem gridItem = gridItemList[i].GetComponent<GuiPetInfoMix_GridItem>();
			if( gridItem != null )
			{
				gridItem.Clear();
			}
		}
		
		//set
		int listIndex = 0;
		gridItemList = m_grid.GetChildList();
		
		for(int i=0; i<UserDataMgr.Instance.m_db.petDataList.Count; i++)
		{
			PetData userPetData = UserDataMgr.Instance.m_db.petDataList[i];
			
			if(userPetData.equip > 0 || userPetData == m_userPetDataDest)
				continue;
			
			TablePet.Param paramDest = TableMgr.Instance.m_tablePet.Find(m_userPetDataDest.index);
			TablePet.Param paramPet = TableMgr.Instance.m_tablePet.Find(userPetData.index);
			// Material must be outside the team, not the target, of the same grade, and at its
			// maximum level and enchant. Eligible pets fill slots in list order.
			if(paramDest.Grade != paramPet.Grade || userPetData.level < paramPet.MaxLevel || userPetData.enchant < paramPet.MaxEnchant)
				continue;
			
			GuiPetInfoMix_GridItem gridItem = gridItemList[listIndex].GetComponent<GuiPetInfoMix_GridItem>();
			
			if( gridItem != null )
			{
				gridItem.SetData(userPetData);
				listIndex ++;
			}
		}
	}

	/// <summary>
	/// Repeats the target checks from GuiPetInfo.OnButton_Mix, so this screen refuses the same
	/// cases on its own. The team check is not repeated here.
	/// </summary>
	public void OnButton_Mix()
	{
		GuiMgr.Instance.Button_Sound();
		
		TablePet.Param paramGrade = TableMgr.Instance.m_tablePet.Find(m_userPetDataDest.index);
		if(paramGrade.Grade >= AppDef.PET_MAX_GRADE)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_grade_max");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);
			
			return;
		}
		
		if(paramGrade.MaxLevel > m_userPetDataDest.level)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_not_max_level");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);
			
			return;
		}
		
		if(paramGrade.MaxEnchant > m_userPetDataDest.enchant)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_not_max_enchant");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);
			
			return;
		}

		if(m_userPetDataMaterial == null)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_enchant_material_select");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);
			
			return;
		}
		
		int cost = Func.GradeToMixPrice(paramGrade.Grade);
		if ( cost > UserDataMgr.Instance.Gold)
		{
			string textMsg = TableMgr.Instance.m_tableText.GetText("shop_not_gold");
			SingletonUi<GuiMsgBox>.Instance.Open(textMsg, GuiMsgBox.EType.Ok);
			
			return;
		}
		
		// Gold is taken only after every check passes.
		UserDataMgr.Instance.Gold -= cost;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();
		
		if(UserDataMgr.Instance.m_db.petDataList.Contains(m_userPetDataDest))
		{	
			UserDataMgr.Instance.m_db.petDataList.Remove(m_userPetDataDest);
			m_userPetDataDest = null;
		}
		
		if(UserDataMgr.Instance.m_db.petDataList.Contains(m_userPetDataMaterial))
		{	
			UserDataMgr.Instance.m_db.petDataList.Remove(m_userPetDataMaterial);
			m_userPetDataMaterial = null;
		}

		// Example: two grade 3 pets at maximum level and enchant give one random grade 4 pet at
		// level 1.
		Summon(paramGrade.Grade + 1);
		
		SingletonUi<GuiPet>.Instance.Refresh();
		Close();
		// The info screen closes too, since the pet it showed was removed.
		SingletonUi<GuiPetInfo>.Instance.Close();
	}

	/// <summary>
	/// Picks a random table row of the given grade with Random.Range, whose upper bound is
	/// exclusive, so every row of the list can be drawn. Only grades 2 to 9 are handled; any other
	/// grade, or a grade with no rows, returns without adding a pet.
	/// </summary>
	void Summon(int grade)
	{
		TablePet.Param param = null;
		
		List<TablePet.Param> petGradeList = null;
		switch( grade )
		{
		case 2:
			petGradeList = TableMgr.Instance.m_tablePet.GetGradeList(2);
			break;
		case 3:
			petGradeList = TableMgr.Instance.m_tablePet.GetGradeList(3);
			break;
		case 4:
			petGradeList = TableMgr.Instance.m_tablePet.GetGradeList(4);
			break;
		case 5:
			petGradeList = TableMgr.Instance.m_tablePet.GetGradeList(5);
			break;
		case 6:
			petGradeList = TableMgr.Instance.m_tablePet.GetGradeList(6);
			break;
		case 7:
			petGradeList = TableMgr.Instance.m_tablePet.GetGradeList(7);
			break;
		case 8:
			petGradeList = TableMgr.Instance.m_tablePet.GetGradeList(8);
			break;
		case 9:
			petGradeList = TableMgr.Instance.m_tablePet.GetGradeList(9);
			break;
		default: return;
		}

		if( petGradeList.Count == 0 )
			return;
		
		int petIndex = Random.Range(0, petGradeList.Count);
		param = petGradeList[petIndex];
		
		if(param != null)
		{
			SingletonUi<GuiPetGachaResult>.Instance.Open();
			SingletonUi<GuiPetGachaResult>.Instance.SetData(param);
		}
		
		// The new pet starts at level 1, enchant 0 and out of the team, and is appended to
		// petDataList.
		PetData pet = new PetData();
		if(pet != null)
		{
			pet.index = param.Index;
			pet.level = 1;
			pet.enchant = 0;
			pet.equip = 0;
			
			UserDataMgr.Instance.m_db.petDataList.Add(pet);
		}
	}
}

/*
 * Shows one owned pet in detail and acts on it. SetData looks up the pet's table row, sets the
 * team and lock buttons, fills the labels through Refresh and spawns the pet's model under
 * m_spawn. The buttons change the same PetData object that sits in UserDataMgr's petDataList, so
 * after each change the pet list screen GuiPet and the gold display in GuiMenu are refreshed.
 * Enchant and mix open their own screens with this pet as the target. Selling goes through an
 * OK/Cancel message box, and its confirmation reaches funcSell or funcSellGrade.
 */
using UnityEngine;

public class GuiPetInfo : SingletonUi<GuiPetInfo>
{
	[SerializeField]
	UILabel m_labelLevel;
	[SerializeField]
	UISprite m_labelExp;
	[SerializeField]
	UILabel m_labelGrade;
	[SerializeField]
	UILabel m_labelEnchant;
	[SerializeField]
	UILabel m_labelStat;
	[SerializeField]
	UILabel m_labelLevelUpPrice;
	[SerializeField]
	GameObject m_objLocked;

	[SerializeField]
	Transform m_spawn;

	[SerializeField]
	GameObject m_btnTeamIn;
	[SerializeField]
	GameObject m_btnTeamOut;
	[SerializeField]
	GameObject m_btnLocked;
	[SerializeField]
	GameObject m_btnUnLocked;
	[SerializeField]
	UILabel m_labelSellGrade;

	/// <summary>
	/// Spawned model of the shown pet, kept so the next SetData can destroy it before spawning
	/// another.
	/// </summary>
	Monster m_pet;
	/// <summary>
	/// Owned pet being shown. It is the same object held in petDataList, so edits here change the
	/// saved data.
	/// </summary>
	PetData m_userPetData;
	TablePet.Param m_petData;

	public override void Open()
	{
		base.Open();
	}

	public override void Close()
	{
		base.Close();
	}

	public void SetData(PetData userPetData)
	{
		m_userPetData = userPetData;
		m_petData = TableMgr.Instance.m_tablePet.Find(m_userPetData.index);

		// An unknown index leaves the screen as it was, with no buttons, labels or model updated.
		if (m_petData == null)
			return;

		//buttons
		m_btnTeamIn.SetActive(false);
		m_btnTeamOut.SetActive(false);
		// A positive equip value means the pet is in the team, so only the matching team button is
		// shown.
		if (userPetData.equip > 0)
		{
			m_btnTeamOut.SetActive(true);
		}
		else
		{
			m_btnTeamIn.SetActive(true);
		}

		m_objLocked.SetActive(false);
		m_btnLocked.SetActive(false);
		m_btnUnLocked.SetActive(false);
		// A locked pet shows the lock marker and offers unlocking; an unlocked pet offers locking.
		if(userPetData.locked)
		{
			m_objLocked.SetActive(true);
			m_btnUnLocked.SetActive(true);
		}
		else
		{
			m_btnLocked.SetActive(true);
		}

		string text = TableMgr.Instance.m_tableText.GetText("pet_info_sell_grade"); 
		m_labelSellGrade.text = string.Format(text, Func.GradeToString(m_petData.Grade));

		m_labelGrade.gameObject.SetActive(true);
		m_labelLevel.gameObject.SetActive(true);
		m_labelEnchant.gameObject.SetActive(true);

		Refresh();

		//pet
		if(m_pet != null)
		{
			DestroyImmediate(m_pet.gameObject);
			m_pet = null;
		}

		Object loadObj = AssetBundleMgr.Instance.Load(m_petData.Prefab, typeof(GameObject));
		GameObject sourcePet = loadObj as GameObject;

		GameObject instancePet = Object.Instantiate(sourcePet);
		if( instancePet != null )
		{
			Monster pet = instancePet.GetComponent<Monster> ();
			
			pet.gameObject.name = sourcePet.name;
			pet.gameObject.SetActive(true);
			
			// Parenting to m_spawn and resetting local position, rotation and scale puts the model
			// at the spawn point at its prefab size.
			pet.gameObject.transform.parent = m_spawn;
			pet.gameObject.transform.localPosition = Vector3.zero;
			pet.gameObject.transform.localRotation = Quaternion.identity;
			pet.gameObject.transform.localScale = Vector3.one;
			
			m_pet = pet;
		}
	}

	public void Refresh()
	{
		m_labelLevel.text = string.Format("LV.{0}/{1}", m_userPetData.level, m_petData.MaxLevel);
		m_labelExp.fillAmount = 0f;
		m_labelEnchant.text = string.Format("+{0}/{1}", m_userPetData.enchant, m_petData.MaxEnchant);
		m_labelGrade.text = Func.GradeToString(m_petData.Grade);
		// Shows the gold one level-up costs, which is the same grade-based amount OnButton_LevelUp
		// charges.
		m_labelLevelUpPrice.text = Func.ConvertGold(Func.GradeToLevelUp(m_petData.Grade).ToString());


		string st;

		st = TableMgr.Instance.m_tableText.GetText("stat_grade") + " " + Func.GradeToString(m_petData.Grade) + "\n";
		st += TableMgr.Instance.m_tableText.GetText("stat_enchant") + " " + m_userPetData.enchant + "\n";
		st += TableMgr.Instance.m_tableText.GetText("stat_atk") + " " + (Func.GetPetAtk(m_userPetData, m_petData) + Func.GetWeaponPetAtk()) + "\n";
		st += TableMgr.Instance.m_tableText.GetText("stat_cri_rate") + " " + Func.GetPetCriRate(m_userPetData, m_petData) + "%\n";
		st += TableMgr.Instance.m_tableText.GetText("stat_move_speed") + " " + Func.GetPetMoveSpeed(m_petData);

		m_labelStat.text = st;
	}

	//------------------

	public void OnButton_TeamIn()
	{
		GuiMgr.Instance.Button_Sound();

		if (m_userPetData == null)
			return;

		SingletonUi<GuiPet>.Instance.TeamInMode(m_userPetData);
		Close();
	}

	public void OnButton_TeamOut()
	{
		GuiMgr.Instance.Button_Sound();

		if (m_userPetData == null)
			return;

		// Clearing equip takes the pet out of the team. The list refreshes and this screen closes
		// before the current stage, when it is a StageGame, gets the pet through TeamOutPet.
		m_userPetData.equip = 0;
		SingletonUi<GuiPet>.Instance.Refresh();
		Close();

		StageGame stage = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;
		if(stage != null)
			stage.TeamOutPet(m_userPetData);
	}

	public void OnButton_LevelUp()
	{
		GuiMgr.Instance.Button_Sound();

		if (m_userPetData == null)
			return;

		// At MaxLevel the level-up is refused with a message; for example, level 10 of 10 stops
		// here.
		if(m_userPetData.level >= m_petData.MaxLevel)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_levelup_max");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);
			
			return;
		}

		int cost = Func.GradeToLevelUp(m_petData.Grade);
		// Gold is checked before anything changes, so a refused level-up costs nothing.
		if ( cost > UserDataMgr.Instance.Gold)
		{
			string textMsg = TableMgr.Instance.m_tableText.GetText("shop_not_gold");
			SingletonUi<GuiMsgBox>.Instance.Open(textMsg, GuiMsgBox.EType.Ok);
			
			return;
		}
		
		// Example: with cost C and gold G of at least C, gold becomes G minus C, the level rises
		// by one, and this screen and the list are refreshed.
		UserDataMgr.Instance.Gold -= cost;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();
		m_userPetData.level++;
		Refresh();
		
		SingletonUi<GuiPet>.Instance.Refresh();
	}

	public void OnButton_Enchant()
	{
		GuiMgr.Instance.Button_Sound();
		
		if (m_userPetData == null)
			return;

		// Clear runs after Open and before SetDataDest, so no earlier target or material is left
		// on the enchant screen.
		SingletonUi<GuiPetInfoEnchant>.Instance.Open();
		SingletonUi<GuiPetInfoEnchant>.Instance.Clear();
		SingletonUi<GuiPetInfoEnchant>.Instance.SetDataDest(m_userPetData);
	}

	public void OnButton_Mix()
	{
		GuiMgr.Instance.Button_Sound();
		
		if (m_userPetData == null)
			return;

		//max grade
		TablePet.Param pet = TableMgr.Instance.m_tablePet.Find(m_userPetData.index);
		// Mixing needs a pet that is below the top grade, at maximum level and maximum enchant,
		// and not in the team. Each failed check shows its own message and stops.
		if(pet.Grade >= AppDef.PET_MAX_GRADE)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_grade_max");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);
			
			return;
		}

		if(pet.MaxLevel > m_userPetData.level)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_not_max_level");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);
			
			return;
		}

		if(pet.MaxEnchant > m_userPetData.enchant)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_not_max_enchant");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);
			
			return;
		}

		if(m_userPetData.equip > 0)
		{
			string textMax = TableMgr.Instance.m_tableText.GetText("pet_info_mix_equip");
			SingletonUi<GuiMsgBox>.Instance.Open(textMax, GuiMsgBox.EType.Ok);
			
			return;
		}

		SingletonUi<GuiPetInfoMix>.Instance.Open();
		SingletonUi<GuiPetInfoMix>.Instance.Clear();
		SingletonUi<GuiPetInfoMix>.Instance.SetDataDest(m_userPetData);
	}

	public void OnButton_Sell()
	{
		GuiMgr.Instance.Button_Sound();
		
		if (m_userPetData == null)
			return;

		string text;
		// Team pets and locked pets cannot be sold. The price comes from the pet's grade.
		if(m_userPetData.equip > 0)
		{
			text = TableMgr.Instance.m_tableText.GetText("pet_info_sell_equip");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok);
			
			return;
		}

		if(m_userPetData.locked)
		{
			text = TableMgr.Instance.m_tableText.GetText("pet_info_sell_lock");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok);
			
			return;
		}

		TablePet.Param param = TableMgr.Instance.m_tablePet.Find(m_userPetData.index);
		int price = Func.GradeToPrice(param.Grade);

		string strPrice = TableMgr.Instance.m_tableText.GetText("pet_info_sell");
		text = string.Format(strPrice, Func.ConvertGold(price.ToString()));
		// This object and the method name funcSell are handed to the message box, and only
		// confirming it leads on to the sale.
		SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.OkCancel, gameObject, "funcSell");
	}

	/// <summary>
	/// Runs after the sale is confirmed. The Contains check means a pet already gone from the list
	/// pays nothing, so a repeated call cannot pay twice.
	/// </summary>
	void funcSell()
	{
		if (m_userPetData == null)
			return;

		if(UserDataMgr.Instance.m_db.petDataList.Contains(m_userPetData))
		{	
			UserDataMgr.Instance.m_db.petDataList.Remove(m_userPetData);
			
			SingletonUi<GuiPet>.Instance.Refresh();
			
			Close();
			
			TablePet.Param param = TableMgr.Instance.m_tablePet.Find(m_userPetData.index);
			int price = Func.GradeToPrice(param.Grade);
			UserDataMgr.Instance.Gold += price;
			SingletonUi<GuiMenu>.Instance.RefreshUserData();
		}
	}

	public void OnButton_Locked()
	{
		GuiMgr.Instance.Button_Sound();
		if (m_userPetData == null)
			return;

		// Locking updates the lock marker and swaps which lock button shows, matching what SetData
		// would show.
		m_userPetData.locked = true;
		SingletonUi<GuiPet>.Instance.Refresh();

		m_objLocked.SetActive(m_userPetData.locked);
		m_btnLocked.SetActive(false);
		m_btnUnLocked.SetActive(true);
	}

	public void OnButton_UnLocked()
	{
		GuiMgr.Instance.Button_Sound();
		if (m_userPetData == null)
			return;
		
		m_userPetData.locked = false;
		SingletonUi<GuiPet>.Instance.Refresh();

		m_objLocked.SetActive(m_userPetData.locked);
		m_btnLocked.SetActive(true);
		m_btnUnLocked.SetActive(false);
	}

	/// <summary>
	/// Counts the pets a grade sale would take, for the confirmation text: same grade as this pet,
	/// not in the team and not locked. Example: three such pets at grade price P give a count of 3
	/// and a total of 3P. The shown pet counts too if it qualifies.
	/// </summary>
	public void OnButton_SellGrade()
	{
		GuiMgr.Instance.Button_Sound();
		
		if (m_userPetData == null)
			return;
		
		TablePet.Param paramGrade = TableMgr.Instance.m_tablePet.Find(m_userPetData.index);
		int priceTotal = 0;
		int countTotal = 0;
		
		for(int i=0; i<UserDataMgr.Instance.m_db.petDataList.Count; i++)
		{
			PetData userPetData = UserDataMgr.Instance.m_db.petDataList[i];
			TablePet.Param petParam = TableMgr.Instance.m_tablePet.Find(userPetData.index);

			if(userPetData.equip > 0 || userPetData.locked || petParam.Grade != paramGrade.Grade)
				continue;

			priceTotal += Func.GradeToPrice(paramGrade.Grade);
			countTotal ++;
		}

		string text = TableMgr.Instance.m_tableText.GetText("pet_info_sell_grade_msgbox") ;
		string st = string.Format(text, Func.GradeToString(paramGrade.Grade), countTotal, Func.ConvertGold(priceTotal.ToString()));
		
		SingletonUi<GuiMsgBox>.Instance.Open(st, GuiMsgBox.EType.OkCancel, gameObject, "funcSellGrade");
	}

	/// <summary>
	/// Runs after confirmation and selects the pets again with the same rules, so the payout
	/// matches the pets removed at that moment rather than the earlier count.
	/// </summary>
	void funcSellGrade()
	{
		if (m_userPetData == null)
			return;

		TablePet.Param paramGrade = TableMgr.Instance.m_tablePet.Find(m_userPetData.index);
		int priceTotal = 0;

		//--------------------
		// release
		//--------------------
		System.Collections.Generic.List<PetData> releaseList = new System.Collections.Generic.List<PetData>();
		releaseList.Clear();
		
		for(int i=0; i<UserDataMgr.Instance.m_db.petDataList.Count; i++)
		{
			PetData userPetData = UserDataMgr.Instance.m_db.petDataList[i];
			TablePet.Param petParam = TableMgr.Instance.m_tablePet.Find(userPetData.index);
			
			if(userPetData.equip > 0 || userPetData.locked || petParam.Grade != paramGrade.Grade)
				continue;

			releaseList.Add(userPetData);

			priceTotal += Func.GradeToPrice(paramGrade.Grade);
		}

		// Removal is a second pass over releaseList, because removing from petDataList while
		// walking it by index would skip the entry after each removed one.
		for(int i=0; i<releaseList.Count; i++)
		{
			PetData userPetData = releaseList[i];

			if(UserDataMgr.Instance.m_db.petDataList.Contains(userPetData))
			{	
				UserDataMgr.Instance.m_db.petDataList.Remove(userPetData);
			}
		}
		releaseList.Clear();


		SingletonUi<GuiPet>.Instance.Refresh();
		
		Close();

		UserDataMgr.Instance.Gold += priceTotal;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();
	}
}

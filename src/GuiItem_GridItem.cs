/*
 * Fills one row of the equipment list with icon, name, level, stat and upgrade price, taken from
 * the table entry and the player's saved level. It also enables the upgrade button by an unlock
 * rule. OnButton_Up creates a save record on the first upgrade, charges gold, raises the level and
 * then refreshes the menu and the whole item window. That refresh calls SetData again on this row
 * and its neighbours.
 */
using UnityEngine;

public class GuiItem_GridItem : MonoBehaviour
{
	[SerializeField] private UITexture m_texIcon;
	[SerializeField] private UILabel m_labelName;
	[SerializeField] private UILabel m_labelLevel;
	[SerializeField] private UILabel m_labelStat;
	[SerializeField] private UILabel m_labelPrice;
	[SerializeField] private UIButton m_btnUp;

	private TableEquipment.Param m_itemData;

	#region public

	public void Clear()
	{
		
	}

	public void SetData(TableEquipment.Param itemData)
	{
		m_itemData = itemData;

		m_texIcon.mainTexture = Singleton<GuiMgr>.Instance.GetTexture(m_itemData.Image);
		m_labelName.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText(m_itemData.Text);

		// Shows level 0 values first; a saved record for this index overwrites them.
		SetLevel(0, m_itemData.LevelMax);
		SetStat(0);
		SetPrice(0);
		ItemData data = Singleton<UserDataMgr>.Instance.m_db.FindItemData(m_itemData.Index);
		if (data != null)
		{
			SetLevel(data.level, m_itemData.LevelMax);
			SetStat(data.level);
			SetPrice(data.level);
		}
		
		// Indices 0 and 100 are always upgradable. Any other index needs the saved record for the
		// index before it to reach that entry's LevelMax. If index 2 has LevelMax 10, index 3 is
		// enabled at saved level 10 but disabled at 9 or with no record.
		if (itemData.Index == 0 || itemData.Index == 100)
		{
			BtnUpEnable(true);
		}
		else
		{
			ItemData prevItemData = Singleton<UserDataMgr>.Instance.m_db.FindItemData(m_itemData.Index - 1);
			TableEquipment.Param prevParam = SingletonMono<TableMgr>.Instance.m_tableEquipment.Find(m_itemData.Index - 1);
			if (prevItemData != null && prevItemData.level >= prevParam.LevelMax)
			{
				BtnUpEnable(true);
			}
			else
			{
				BtnUpEnable(false);
			}
		}

		
	}

	private void SetLevel(int level, int levelMax)
	{
		// For example "LV. 3/10".
		m_labelLevel.text = string.Format("LV. {0}/{1}", level, levelMax);
	}

	private void SetStat(int level)
	{
		if (m_itemData.Type == TableEquipment.EType.Weapon)
		{
			// The stat shown is the one reached at the current level, computed by Func from the
			// level and table entry.
			m_labelStat.text = string.Format("ATK. {0}", Func.GetItemAtk(level, m_itemData));
		}
		else if (m_itemData.Type == TableEquipment.EType.Armor)
		{
			m_labelStat.text = string.Format("DEF. {0}", Func.GetItemDef(level, m_itemData));
		}
		
	}

	private void SetPrice(int level)
	{
		// At or above the cap the label reads MAX; otherwise it shows the cost of going from this
		// level to the next.
		if(level >= m_itemData.LevelMax)
		{
			m_labelPrice.text = "MAX";
			return;
		}
		
		System.Numerics.BigInteger price = Func.GetEquipmentUpPrice(level, m_itemData);
		// The price is a BigInteger, passed to ConvertGold as its decimal string.
		m_labelPrice.text = string.Format("{0}", Func.ConvertGold(price.ToString()));
	}

	private void BtnUpEnable(bool enable)
	{
		m_btnUp.enabled = enable;
		// Both flags are set, and SetState's true argument applies the colour at once rather than
		// tweening it.
		m_btnUp.isEnabled = enable;

		if (enable == true)
		{
			m_btnUp.SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			m_btnUp.SetState(UIButtonColor.State.Disabled, true);
		}
	}

	public void OnButton_Up()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		ItemData data = Singleton<UserDataMgr>.Instance.m_db.FindItemData(m_itemData.Index);
		if (data == null)
		{
			// The first upgrade appends a level-0 record, which is then looked up again.
			data = new ItemData();
			data.index = m_itemData.Index;
			data.level = 0;
			Singleton<UserDataMgr>.Instance.m_db.itemDataList.Add(data);
		}

		data = Singleton<UserDataMgr>.Instance.m_db.FindItemData(m_itemData.Index);
		//  레벨 제한이 있는 경우 
		if (data.level < m_itemData.LevelMax)
		{ 
			System.Numerics.BigInteger price = Func.GetEquipmentUpPrice(data.level, m_itemData);
			// Without enough gold, a message box shows the shop_not_gold text and nothing changes.
			if (Singleton<UserDataMgr>.Instance.Gold < price)
			{
				string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_not_gold");
				SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);

				return;
			}

			// The price uses the level before the increment; at level 2 the cost is
			// GetEquipmentUpPrice(2) and the level becomes 3.
			Singleton<UserDataMgr>.Instance.Gold -= price;
			data.level++;

			Singleton<UserDataMgr>.Instance.AddMission(5);
		}
		else
		{
			// At the cap the method returns without refreshing; a record created above stays in
			// the list.
			return;
		}

		SingletonUi<GuiMenu>.Instance.RefreshUserData();
		// Rebinding every row here lets the next item unlock once this one reaches its cap.
		SingletonUi<GuiItem>.Instance.Refresh();
	}

	#endregion public
}

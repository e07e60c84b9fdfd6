/*
 * Confirmation window that buys five more pet inventory slots for 100 luby. It refuses once the
 * size is 100 or more, or when luby is short. Otherwise it deducts the luby, grows the inventory,
 * refreshes the menu and pet screens, and closes.
 */
using UnityEngine;

public class GuiPetSlotAdd : SingletonUi<GuiPetSlotAdd>
{
	public override void Open()
	{
		base.Open();
	}

	public override void Close()
	{
		base.Close();
	}

	public void OnButton_Ok()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if(Singleton<UserDataMgr>.Instance.m_db.petInvenSize >= 100)
		{
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText("pet_slot_already_max");
			SingletonUi<GuiMsgBox>.Instance.Open(message, GuiMsgBox.EType.Ok);
			return;
		}

		int needLuby = 100;
		if(needLuby > Singleton<UserDataMgr>.Instance.m_db.userInfo.luby)
		{
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_not_luby");
			SingletonUi<GuiMsgBox>.Instance.Open(message, GuiMsgBox.EType.Ok);
			return;
		}

		// Example: 250 luby and 40 slots become 150 luby and 45 slots.
		Singleton<UserDataMgr>.Instance.m_db.userInfo.luby -= needLuby;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();

		Singleton<UserDataMgr>.Instance.m_db.petInvenSize += 5;

		SingletonUi<GuiPet>.Instance.Refresh();
		Close();
	}
}

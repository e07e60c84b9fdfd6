/*
 * Confirm panel that buys five more weapon inventory slots for a fixed 100 luby, refusing once the
 * size has reached 100.
 */
using UnityEngine;

public class GuiWeaponSlotAdd : SingletonUi<GuiWeaponSlotAdd>
{
	public override void Open()
	{
		base.Open();
	}

	public override void Close()
	{
		base.Close();
	}

	/// <summary>
	/// 확인 버튼
	/// </summary>
	public void OnButton_Ok()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		// 최대한도
		if (Singleton<UserDataMgr>.Instance.m_db.weaponInvenSize >= 100) {
			// Size grows in steps of 5 below, so e.g. a buy at 95 gives 100, after which this
			// check refuses.
			string text = TableMgr.Instance.m_tableText.GetText("pet_slot_already_max");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
			return;
		}

		int needLuby = 100;	// 고정된 가격

		// 재화
		if (needLuby > Singleton<UserDataMgr>.Instance.m_db.userInfo.luby) {
			string text = TableMgr.Instance.m_tableText.GetText("shop_not_luby");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
			return;
		}

		// Luby is spent before the size grows; a balance of exactly 100 is enough.
		Singleton<UserDataMgr>.Instance.m_db.userInfo.luby -= needLuby;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();

		Singleton<UserDataMgr>.Instance.m_db.weaponInvenSize += 5;

		SingletonUi<GuiWeapon>.Instance.Refresh();
		Close();
	}
}

/*
 * Coupon entry screen: opening it shows the stage menu and clears the text field, and closing
 * hides the menu again. Pressing OK checks the entered code: an empty field only shows a message,
 * five fixed codes are redeemed locally against one-time flags in UserDataMgr's m_db, and any
 * other code is passed to WebServer's WEB_COUPON_REQ. Every branch that handles a non-empty code
 * ends by clearing the input, so the same text cannot be submitted again by pressing OK twice.
 */
using UnityEngine;
using JsonFx.Json;

public class GuiCoupon : SingletonUi<GuiCoupon>
{
    [SerializeField]
    private UIInput m_input = null;

    public override void Open()
    {
        base.Open();

        SingletonMono<StageMgr>.Instance.ShowMenu(true);

        // Cleared on each open so a code typed on an earlier visit is not shown again.
        m_input.value = string.Empty;
    }

    public override void Close()
    {
        base.Close();

        SingletonMono<StageMgr>.Instance.ShowMenu(false);
    }




    public void OnButton_Close()
    {
        // The click sound plays before Close hides the screen and the stage menu.
        Singleton<GuiMgr>.Instance.Button_Sound();
        Close();
    }

    public void OnButton_Ok()
    {
        // 텍스트 정보가 있는지를 체크
        string text;

        // 쿠폰이 없음
        if (string.IsNullOrEmpty(m_input.value))
        {
            // Null or empty input only shows the not-exist message; no flag or balance changes.
            text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_not_exist");
            SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok , null);
        }
        // 제한된 쿠폰들
        else if (string.Compare(m_input.value, "CP00001", true) == 0)
        {
            // The match ignores case, so "cp00001" also redeems. If this code's flag is already
            // set, the already-used text is shown and the reward is not given again.
            if (Singleton<UserDataMgr>.Instance.m_db.isNaverCoupon)
            {
                text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_already_use");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null);

                m_input.value = string.Empty;
            }
            else
            {
                // The flag is set together with the reward, marking the code as used; 50 luby is
                // added and GuiMenu is refreshed so the menu shows the new total.
                Singleton<UserDataMgr>.Instance.m_db.isNaverCoupon = true;
                Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += 50;
                SingletonUi<GuiMenu>.Instance.RefreshUserData();

                text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_complete");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null);

                m_input.value = string.Empty;
            }
        }
        else if (string.Compare(m_input.value, "CP500", true) == 0)
        {
            // Same pattern as above with its own flag; this code also grants 50.
            if (Singleton<UserDataMgr>.Instance.m_db.isNaverCoupon500)
            {
                text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_already_use");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null);

                m_input.value = string.Empty;
            }
            else
            {
                Singleton<UserDataMgr>.Instance.m_db.isNaverCoupon500 = true;
                Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += 50;
                SingletonUi<GuiMenu>.Instance.RefreshUserData();

                text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_complete");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null);

                m_input.value = string.Empty;
            }
        }
        else if (string.Compare(m_input.value, "CP00777", true) == 0)
        {
            if (Singleton<UserDataMgr>.Instance.m_db.isNaverCoupon777)
            {
                text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_already_use");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null);

                m_input.value = string.Empty;
            }
            else
            {
                Singleton<UserDataMgr>.Instance.m_db.isNaverCoupon777 = true;
                // This code grants 77, so a balance of 10 becomes 87.
                Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += 77;
                SingletonUi<GuiMenu>.Instance.RefreshUserData();

                text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_complete");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null);

                m_input.value = string.Empty;
            }
        }
        else if (string.Compare(m_input.value, "CP01000", true) == 0)
        {
            if (Singleton<UserDataMgr>.Instance.m_db.isNaverCoupon1000)
            {
                text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_already_use");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null);

                m_input.value = string.Empty;
            }
            else
            {
                Singleton<UserDataMgr>.Instance.m_db.isNaverCoupon1000 = true;
                // This code grants 100, so a balance of 20 becomes 120.
                Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += 100;
                SingletonUi<GuiMenu>.Instance.RefreshUserData();

                text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_complete");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null);

                m_input.value = string.Empty;
            }
        }
        else if (string.Compare(m_input.value, "CP01111", true) == 0)
        {
            if (Singleton<UserDataMgr>.Instance.m_db.isNaverCoupon1111)
            {
                text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_already_use");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null);

                m_input.value = string.Empty;
            }
            else
            {
                Singleton<UserDataMgr>.Instance.m_db.isNaverCoupon1111 = true;
                // This code grants 111 and uses its own flag, so redeeming it does not affect the
                // other codes.
                Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += 111;
                SingletonUi<GuiMenu>.Instance.RefreshUserData();

                text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_complete");
                SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null);

                m_input.value = string.Empty;
            }
        }
        else
        {
            // Codes outside the fixed list go to the server request; the field is cleared right
            // after the call returns.
            WebServer.Instance().WEB_COUPON_REQ(m_input.value);

            m_input.value = string.Empty;
        }
    }

    private void funcCouponSpecialComplete()
    {
        // Sends the game back to the title stage.
        SingletonMono<StageMgr>.Instance.ChangeStage(EStage.Title);
    }
}

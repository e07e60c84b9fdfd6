/*
 * Shows one stat's level, total bonus and upgrade price, and buys levels with BlueStone. The
 * number of levels per press comes from GuiStat.UpSize. Both the price shown and the amount
 * charged therefore scale with the selected step size.
 */
using UnityEngine;

public class GuiStat_GridStat : MonoBehaviour 
{
    [SerializeField]
    private UILabel m_labelName;
    [SerializeField]
    private UILabel     m_labelLevel;
    [SerializeField]
    private UILabel     m_labelStat;
    [SerializeField]
    private UILabel     m_labelPrice;

    private TableStat.Param m_statData;
    private StatData        m_userStatData;

    public void SetData(TableStat.Param statData)
    {
        m_statData = statData;
        m_labelName.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText(statData.Text);
        SetLevel(0, statData.LevelMax);
        SetStat(0);
        SetPrice(0);

        StatData userStatData = Singleton<UserDataMgr>.Instance.m_db.FindStatData(m_statData.Index);
        if (userStatData != null)
        {
            SetLevel(userStatData.level, m_statData.LevelMax);
            SetStat(userStatData.level);
            SetPrice(userStatData.level);
        }
    }

    private void SetLevel(int level, int levelMax)
    {
        m_labelLevel.text = string.Format("LV. {0}/{1}", level, levelMax);
    }

    private void SetStat(int level)
    {
        // These four stat types get a percent sign. The bonus is level times Stat either way:
        // level 4 with Stat 2 shows +8 or +8%.
        if (m_statData.Type == TableStat.EType.CriRate ||
            m_statData.Type == TableStat.EType.RunSpeed ||
            m_statData.Type == TableStat.EType.EvadeRate ||
            m_statData.Type == TableStat.EType.PetRunSpeed)
        {
            m_labelStat.text = string.Format("+{0}%", level * m_statData.Stat);
        }
        else
        {
            m_labelStat.text = string.Format("+{0}", level * m_statData.Stat);
        }
    }
    
    private void SetPrice(int level)
    {
        if (level >= m_statData.LevelMax)
        {
            m_labelPrice.text = "MAX";
            return;
        }

        // The price is linear in the step: Price 10 with step 25 shows 250.
        int upSize = SingletonUi<GuiStat>.Instance.UpSize;
        int price = m_statData.Price * upSize;
        m_labelPrice.text = string.Format ("{0}", price.ToString());
    }

    public void OnButton_Up()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();

        // A stat never upgraded gets a level 0 saved entry first. That entry remains even if the
        // purchase is then refused.
        StatData userStatData = Singleton<UserDataMgr>.Instance.m_db.FindStatData(m_statData.Index);
        if (userStatData == null)
        {
            userStatData = new StatData();
            userStatData.index = m_statData.Index;
            userStatData.level = 0;
            Singleton<UserDataMgr>.Instance.m_db.statDataList.Add(userStatData);
        }

        userStatData = Singleton<UserDataMgr>.Instance.m_db.FindStatData(m_statData.Index);
        if (userStatData.level >= m_statData.LevelMax)
            return;

        int upSize = SingletonUi<GuiStat>.Instance.UpSize;

        // The whole step must fit within LevelMax, or nothing happens and no message is shown. For
        // example, level 990 of 1000 with step 25 would reach 1015, so the press is ignored.
        if (userStatData.level + upSize > m_statData.LevelMax)
            return;

        int price = m_statData.Price * upSize;
        if (Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone < price)
        {
            string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_not_bluestone");
            SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok);
            return;
        }

        // Charges for the whole step and adds it to the level at once, then redraws the currency
        // display and all stat rows.
        Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone -= price;
        userStatData.level += upSize;

        SingletonUi<GuiMenu>.Instance.RefreshUserData();
        SingletonUi<GuiStat>.Instance.Refresh();
    }
}

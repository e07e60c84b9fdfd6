/*
 * Shows one skill's level, attack bonus and next upgrade cost, and upgrades the skill for gold.
 * SetData first shows level 0 values, then replaces them with the saved level if the user has data
 * for this skill. OnButton_Up creates that saved entry on first use, spends gold, and has GuiSkill
 * refresh every row.
 */
using UnityEngine;

public class GuiSkill_GridSkill : MonoBehaviour 
{
    [SerializeField]
    private UITexture   m_texIcon;
    [SerializeField]
    private UILabel     m_labelLevel;
    [SerializeField]
    private UILabel     m_labelStat;
    [SerializeField]
    private UILabel m_labelPrice;
    [SerializeField]
    private UIButton    m_btnUp;

    private TableSkill.Param m_skillData;

    public void SetData(TableSkill.Param skillData)
    {
        m_skillData = skillData;
        m_texIcon.mainTexture = Singleton<GuiMgr>.Instance.GetTexture(skillData.Image);
        SetLevel(0, skillData.LevelMax);
        SetStat(0);
        SetPrice(0);

        SkillData userSkillData = Singleton<UserDataMgr>.Instance.m_db.FindSkillData(m_skillData.Index);
        if (userSkillData != null)
        {
            SetLevel(userSkillData.level, m_skillData.LevelMax);
            SetStat(userSkillData.level);
            SetPrice(userSkillData.level);
        }
    }

    private void SetLevel(int level, int levelMax)
    {
        m_labelLevel.text = string.Format("LV. {0}/{1}", level, levelMax);
    }

    private void SetStat(int level)
    {
        // The bonus grows linearly with level: level 3 with Atk 5 shows +15.
        m_labelStat.text = string.Format("+{0}", level * m_skillData.Atk);
    }
    
    private void SetPrice(int level)
    {
        // At LevelMax the cost is replaced by MAX. Otherwise the cost for the current level comes
        // from Func.GetSkillUpPrice and is formatted by Func.ConvertGold.
        if (level >= m_skillData.LevelMax)
        {
            m_labelPrice.text = "MAX";
            return;
        }

        System.Numerics.BigInteger price = Func.GetSkillUpPrice(level, m_skillData);
        m_labelPrice.text = string.Format ("{0}", Func.ConvertGold(price.ToString()));
        
    }

    private void BtnUpEnable(bool enable)
    {
        m_btnUp.enabled = enable;
        m_btnUp.isEnabled = enable;

        if (enable)
            m_btnUp.SetState(UIButtonColor.State.Normal, true);
        else
            m_btnUp.SetState(UIButtonColor.State.Disabled, true);
    }

    public void OnButton_Up()
    {
        Singleton<GuiMgr>.Instance.Button_Sound();

        // A skill never upgraded has no saved entry, so one is added at level 0 before the checks.
        // That entry stays in the list even if the gold check then fails.
        SkillData userSkillData = Singleton<UserDataMgr>.Instance.m_db.FindSkillData(m_skillData.Index);
        if (userSkillData == null)
        {
            userSkillData = new SkillData();
            userSkillData.index = m_skillData.Index;
            userSkillData.level = 0;
            Singleton<UserDataMgr>.Instance.m_db.skillDataList.Add(userSkillData);
        }

        userSkillData = Singleton<UserDataMgr>.Instance.m_db.FindSkillData(m_skillData.Index);
        if (userSkillData.level >= m_skillData.LevelMax)
            return;

        System.Numerics.BigInteger price = Func.GetSkillUpPrice(userSkillData.level, m_skillData);
        if (Singleton<UserDataMgr>.Instance.Gold < price)
        {
            string text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_not_gold");
            SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok);
            return;
        }

        // Gold is spent, the level rises by one, and mission progress is recorded. The refreshes
        // then redraw the currency display and every skill row, including this one.
        Singleton<UserDataMgr>.Instance.Gold -= price;

        userSkillData.level++;
        Singleton<UserDataMgr>.Instance.AddMission(6);

        SingletonUi<GuiMenu>.Instance.RefreshUserData();
        SingletonUi<GuiSkill>.Instance.Refresh();
    }
}

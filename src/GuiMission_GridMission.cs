/*
 * One mission row: it shows the mission's text, reward and progress toward its size, and pays the
 * reward when a completed mission is claimed.
 */
using UnityEngine;

public class GuiMission_GridMission : MonoBehaviour
{
	[SerializeField]
	UILabel m_labelName;

	[SerializeField]
	UILabel m_labelLuby;

	[SerializeField]
	UISprite m_sprProgress;

	[SerializeField]
	UILabel m_labelCount;

	[SerializeField]
	UIButton m_btnOk;

	TableMission.Param m_missionData;

	public void SetData(TableMission.Param missionData)
	{
		m_missionData = missionData;

		m_labelName.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText(m_missionData.Text);

		m_labelLuby.text = m_missionData.RewardLuby.ToString();

		// Progress shows zero first, then the saved count if the user data has this mission.
		SetMissionCount(0);

		MissionData userdata = Singleton<UserDataMgr>.Instance.m_db.FindMissionData(m_missionData.Index);
		if (userdata != null)
		{
			SetMissionCount(userdata.count);
		}
	}

	void SetMissionCount(int count)
	{
		// For example, count 7 with Size 10 gives a 0.7 fill, "7 / 10" and a disabled button. The
		// button enables once count reaches Size.
		m_sprProgress.fillAmount = (float)count / (float)m_missionData.Size;
		m_labelCount.text = string.Format("{0} / {1}", count, m_missionData.Size);

		if (count >= m_missionData.Size)
		{
			BtnOkEnable(true);
		}
		else
		{
			BtnOkEnable(false);
		}
	}

	void BtnOkEnable(bool enable)
	{
		// Both the component and its isEnabled flag are switched, and SetState with true applies
		// the colour at once instead of tweening.
		m_btnOk.enabled = enable;
		m_btnOk.isEnabled = enable;

		if (enable)
		{
			m_btnOk.SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			m_btnOk.SetState(UIButtonColor.State.Disabled, true);
		}
	}

	public void OnButton_Ok()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		MissionData userdata = Singleton<UserDataMgr>.Instance.m_db.FindMissionData(m_missionData.Index);
		if (userdata != null)
		{
			// Completion is checked again from the saved data. Claiming resets the count to zero,
			// adds the reward to luby, and refreshes the menu's currencies and new-mission mark.
			if (userdata.count >= m_missionData.Size)
			{
				userdata.count = 0;
				SetMissionCount(0);

				Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += m_missionData.RewardLuby;
				SingletonUi<GuiMenu>.Instance.RefreshUserData();

				bool isNew = Singleton<UserDataMgr>.Instance.m_db.IsNewMission();
				SingletonUi<GuiMenu>.Instance.NewActive(isNew);
			}
		}
	}
}

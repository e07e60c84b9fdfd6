/*
 * Rebirth window. Open shows the dungeon floor reached and the blue stone reward; the reward stays
 * 0 below the RebirthFloor set in the first row of the game table. Confirming checks that floor
 * again and closes the window. It then adds the reward plus the costume bonus from Func to blue
 * stone, refreshes the menu, and asks the current game stage to rebirth.
 */
using UnityEngine;

public class GuiRebirth : SingletonUi<GuiRebirth>
{
	[SerializeField] private UILabel m_labelFloor;
	[SerializeField] private UILabel m_labelReward;
	[SerializeField] private UIButton m_btnOk;

	public override void Open()
	{
		base.Open();
		SingletonMono<StageMgr>.Instance.ShowMenu( true );

		string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText("rebirth_floor");
		m_labelFloor.text = string.Format(message, Singleton<UserDataMgr>.Instance.GetDungeonData().floor);

		message = SingletonMono<TableMgr>.Instance.m_tableText.GetText("rebirth_reward");
		int rebirthFloor = SingletonMono<TableMgr>.Instance.m_tableGame.m_list[0].RebirthFloor;
		int reward = 0;
		// Example: with RebirthFloor 50, floor 49 shows a reward of 0, and floor 50 shows the
		// value from GetRebirthReward.
		if(Singleton<UserDataMgr>.Instance.GetDungeonData().floor >= rebirthFloor)
		{
			reward = Singleton<UserDataMgr>.Instance.GetRebirthReward();
		}
		m_labelReward.text = string.Format(message, reward);
	}

	public override void Close()
	{
		base.Close();
		SingletonMono<StageMgr>.Instance.ShowMenu( false );
	}

	public void OnButton_Close()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		Close();
	}

	void BtnOkEnable(bool enable)
	{
		m_btnOk.enabled = enable;
		m_btnOk.isEnabled = enable;
		if(enable)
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

		int rebirthFloor = SingletonMono<TableMgr>.Instance.m_tableGame.m_list[0].RebirthFloor;
		if(Singleton<UserDataMgr>.Instance.GetDungeonData().floor < rebirthFloor)
		{
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText("rebirth_not_floor");
			SingletonUi<GuiMsgBox>.Instance.Open(message, GuiMsgBox.EType.Ok);
			return;
		}

		Close();

		// The blue stone is added before the stage rebirth call. Example: a reward of 30 with a
		// costume bonus of 6 adds 36.
		int rewardBlueStone = Singleton<UserDataMgr>.Instance.GetRebirthReward();
		int addBlueStone = Func.GetCostumeRewardBlueStone(rewardBlueStone);
		Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone += rewardBlueStone + addBlueStone;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();

		StageGame stageGame = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;
		if(stageGame != null)
		{
			stageGame.Rebirth();
		}
	}
}

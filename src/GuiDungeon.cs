/*
 * Runs the dungeon-difficulty dialog: opening and closing it also shows or hides the stage menu
 * through StageMgr. Each difficulty button writes a level into save data, switches to dungeon
 * mode, clears a running StageGame and loads the Game stage.
 */
using UnityEngine;

public class GuiDungeon : SingletonUi<GuiDungeon>
{
	#region public

	public override void Open()
	{
		base.Open();

		SingletonMono<StageMgr>.Instance.ShowMenu(true);
	}

	public override void Close()
	{
		base.Close();

		SingletonMono<StageMgr>.Instance.ShowMenu(false);
	}

	public void OnButton_Close()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		Close();
	}

	public void OnButton_Normal()
	{
		// Normal stores 1 and Hard stores 2; otherwise the two handlers match. Save data and mode
		// are set before ChangeStage, and ClearAll only runs when the current stage is a
		// StageGame.
		Singleton<UserDataMgr>.Instance.m_db.dungeon = 1;
		SingletonMono<StageMgr>.Instance.StageMode = EStageMode.Normal;
		var currentStage = (SingletonMono<StageMgr>.Instance.CurrentStage as StageGame);
		if (currentStage != null) currentStage.ClearAll();
		Singleton<UserDataMgr>.Instance.m_initData = false;
		SingletonMono<StageMgr>.Instance.ChangeStage(EStage.Game);
	}

	public void OnButton_Hard()
	{
		Singleton<UserDataMgr>.Instance.m_db.dungeon = 2;
		SingletonMono<StageMgr>.Instance.StageMode = EStageMode.Normal;
		var currentStage = (SingletonMono<StageMgr>.Instance.CurrentStage as StageGame);
		if (currentStage != null) currentStage.ClearAll();
		Singleton<UserDataMgr>.Instance.m_initData = false;
		SingletonMono<StageMgr>.Instance.ChangeStage(EStage.Game);
	}

	#endregion public
}

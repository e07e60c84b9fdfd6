/*
 * The boss-run result. StageGame opens it when the run ends and passes the score, which SetScore
 * shows. OK returns to normal mode and reloads the game the way GuiDungeon does.
 */
using UnityEngine;

public class GuiBossResult : SingletonUi<GuiBossResult>
{
	[SerializeField] private UILabel m_labelScore;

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

	public void SetScore(int score)
	{
		m_labelScore.text = score.ToString();
	}

	public void OnButton_Ok()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		SingletonMono<StageMgr>.Instance.StageMode = EStageMode.Normal;
		var currentStage = (SingletonMono<StageMgr>.Instance.CurrentStage as StageGame);
		if (currentStage != null) currentStage.ClearAll();
		Singleton<UserDataMgr>.Instance.m_initData = false;
		SingletonMono<StageMgr>.Instance.ChangeStage(EStage.Game);
	}

	#endregion public
}

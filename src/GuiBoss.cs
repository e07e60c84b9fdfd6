/*
 * The boss-mode entry dialog. Open shows how many boss runs are left today (the daily counters are
 * reset first when the date changed). Start refuses once BOSS_TODAY_SIZE runs were used; otherwise it
 * counts the run, switches to boss mode and reloads the game the way GuiDungeon does.
 */
using UnityEngine;

public class GuiBoss : SingletonUi<GuiBoss>
{
	[SerializeField] private UILabel m_labelCount;

	#region public

	public override void Open()
	{
		base.Open();

		SingletonMono<StageMgr>.Instance.ShowMenu(true);

		Singleton<UserDataMgr>.Instance.RefreshToday();
		int remain = AppDef.BOSS_TODAY_SIZE - Singleton<UserDataMgr>.Instance.m_db.bossCount;
		m_labelCount.text = string.Format("{0}/{1}", remain, AppDef.BOSS_TODAY_SIZE);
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

	public void OnButton_Start()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		Singleton<UserDataMgr>.Instance.RefreshToday();
		if (Singleton<UserDataMgr>.Instance.m_db.bossCount >= AppDef.BOSS_TODAY_SIZE)
		{
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText("boss_today_over");
			SingletonUi<GuiMsgBox>.Instance.Open(message, GuiMsgBox.EType.Ok);
			return;
		}

		// Counted before ClearAll, whose ShowMenu(false) saves it ahead of the reload.
		Singleton<UserDataMgr>.Instance.m_db.bossCount += 1;
		SingletonMono<StageMgr>.Instance.StageMode = EStageMode.Boss;
		var currentStage = (SingletonMono<StageMgr>.Instance.CurrentStage as StageGame);
		if (currentStage != null) currentStage.ClearAll();
		Singleton<UserDataMgr>.Instance.m_initData = false;
		SingletonMono<StageMgr>.Instance.ChangeStage(EStage.Game);
	}

	#endregion public
}

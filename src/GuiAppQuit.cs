/*
 * The quit dialog App opens on Escape. OK quits the application (App.OnApplicationQuit saves);
 * Cancel closes it. Like the other menus it shows the stage menu while open.
 */
using UnityEngine;

public class GuiAppQuit : SingletonUi<GuiAppQuit>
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

	public void OnButton_Ok()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		Application.Quit();
	}

	public void OnButton_Cancel()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		Close();
	}

	#endregion public
}

/*
 * Runs the help dialog, showing the stage menu while it is open and hiding it on close; the close
 * button plays the click sound first.
 */
using UnityEngine;

public class GuiHelp : SingletonUi<GuiHelp>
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

	#endregion public
}

/*
 * The box screen opened from the menu: a message from the text table and a close button. It shows
 * the stage menu while open, like the other menus.
 */
using UnityEngine;

public class GuiBox : SingletonUi<GuiBox>
{
	[SerializeField] private UILabel m_labelMsg;

	#region public

	public override void Open()
	{
		base.Open();

		SingletonMono<StageMgr>.Instance.ShowMenu(true);

		m_labelMsg.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("box_desc");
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

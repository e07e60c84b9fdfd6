/*
 * The costume screen. There is no costume data, so it shows a title and a description from the
 * text table; Refresh relabels them (GuiMgr calls it on a language change). It shows the stage menu
 * while open, like the other menus.
 */
using UnityEngine;

public class GuiCostume : SingletonUi<GuiCostume>
{
	[SerializeField] private UILabel m_labelTitle;
	[SerializeField] private UILabel m_labelDesc;

	#region public

	public override void Open()
	{
		base.Open();

		SingletonMono<StageMgr>.Instance.ShowMenu(true);

		Refresh();
	}

	public override void Close()
	{
		base.Close();

		SingletonMono<StageMgr>.Instance.ShowMenu(false);
	}

	public void Refresh()
	{
		m_labelTitle.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("costume_title");
		m_labelDesc.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("costume_desc");
	}

	public void OnButton_Close()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		Close();
	}

	#endregion public
}

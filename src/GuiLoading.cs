/*
 * Sets the loading screen's save-data warning once at Start, chosen by platform and store. Android
 * builds for the SAMSUNG or AMAZON store, and every non-Android platform, get warning_delete_data.
 * Other Android stores get warning_delete_data_save. Pregress sets the progress bar fill.
 */
using UnityEngine;

public class GuiLoading : SingletonUi<GuiLoading>
{
	[SerializeField] private UILabel m_labelLoading;
	[SerializeField] private UISprite m_sprPregress;
	[SerializeField] private UILabel m_labelWarning;

	#region public

	private void Start()
	{
		string text = string.Empty;
		if (Application.platform == RuntimePlatform.Android)
		{
			if (AppDef.STORE_TYPE == AppDef.EStore.SAMSUNG || AppDef.STORE_TYPE == AppDef.EStore.AMAZON)
			{
				text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("warning_delete_data");
			}
			else
			{
				text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("warning_delete_data_save");
			}
		}
		else
		{
			text = SingletonMono<TableMgr>.Instance.m_tableText.GetText("warning_delete_data");
		}
		m_labelWarning.text = text;

	}

	public void Pregress(float amount)
	{
		// Fill runs from 0 to 1; 0.5 draws the bar half full.
		m_sprPregress.fillAmount = amount;
	}

	#endregion public
}

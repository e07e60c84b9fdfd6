/*
 * Sits on a UILabel and fills it with the text-table entry for m_key in the current language, on
 * Start and whenever GuiMgr.ChangeLanguage calls Refresh.
 */
using UnityEngine;

public class GuiLocalize : MonoBehaviour
{
	[SerializeField] private string m_key;

	private UILabel m_label;

	private void Start()
	{
		Refresh();
	}

	public void Refresh()
	{
		if (m_label == null)
		{
			m_label = GetComponent<UILabel>();
		}

		m_label.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText(m_key);
	}
}

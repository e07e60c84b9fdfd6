/*
 * Rotating tips banner. Start shows a random tip. Each time the position tween finishes, the tween
 * restarts and the next tip is shown, wrapping to the first after the last.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiTip : SingletonUi<GuiTip>
{
    [SerializeField]
    private TweenPosition m_tweenPosition;
    [SerializeField]
    private UILabel m_labelText;

    private int m_tipIndex = 0;

	// Use this for initialization
	void Start ()
    {
        // Needs a non-empty tip table. The int form of Random.Range excludes its upper bound, so
        // the index is a valid position in the list.
        List<TableTip.Param> list = SingletonMono<TableMgr>.Instance.m_tableTip.m_list;

        m_tipIndex = UnityEngine.Random.Range(0, list.Count);

        m_labelText.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText(list[m_tipIndex].Text);
	}

    /// <summary>
    /// Redraws the current tip's text without advancing to the next tip.
    /// </summary>
    public void Refresh()
    {
	    List<TableTip.Param> list = SingletonMono<TableMgr>.Instance.m_tableTip.m_list;

	    m_labelText.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText(list[m_tipIndex].Text);
    }

    public void OnTweenFinish()
    {
        m_tweenPosition.PlayForward();
        m_tweenPosition.ResetToBeginning();
        m_tweenPosition.enabled = true;

        List<TableTip.Param> list = SingletonMono<TableMgr>.Instance.m_tableTip.m_list;

        // With 3 tips, index 2 advances to 3 and then wraps to 0.
        m_tipIndex++;
        if (m_tipIndex >= list.Count)
            m_tipIndex = 0;

        m_labelText.text = SingletonMono<TableMgr>.Instance.m_tableText.GetText(list[m_tipIndex].Text);
    }
}

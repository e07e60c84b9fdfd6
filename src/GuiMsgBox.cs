/*
 * Shows a message with either an OK button or OK and Cancel buttons. On a press it closes itself
 * and calls a named method on the receiver the caller passed in.
 */
using UnityEngine;

public class GuiMsgBox : SingletonUi<GuiMsgBox>
{
	public enum EType
	{
		Ok,
		OkCancel,
	};

	[SerializeField]
	UILabel m_msg;

	[SerializeField]
	GameObject m_typeOk;
	
	[SerializeField]
	GameObject m_typeOkCancel;

	GameObject m_eventReceiver;
	string m_funcOk;
	string m_funcCancel;

	/// <summary>
	/// Game time is paused only when no other menu is marked shown; the button handlers restore it.
	/// </summary>
	public void Open(string msg, EType eType = EType.Ok, GameObject receiver = null, string funcOk = "", string funcCancel = "")
	{
		base.Open();
		// 게임 실행시 time scale 0
		if (SingletonMono<StageMgr>.Instance.IsShowMenu == false)
		{
			SingletonMono<StageMgr>.Instance.TimeScale(0);
		}

		m_typeOk.SetActive(false);
		m_typeOkCancel.SetActive(false);
		if (eType == EType.Ok)
		{
			m_typeOk.SetActive(true);
		}
		else if (eType == EType.OkCancel)
		{
			m_typeOkCancel.SetActive(true);
		}

		m_msg.text = msg;

		m_eventReceiver = receiver;
		m_funcOk = funcOk;
		m_funcCancel = funcCancel;
	}

	public void OnButton_Ok()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		
		Close();

		if (SingletonMono<StageMgr>.Instance.IsShowMenu == false)
		{
			SingletonMono<StageMgr>.Instance.TimeScale(1);
		}

		if (m_eventReceiver == null || string.IsNullOrEmpty(m_funcOk) == true)
		{
			return;
		}

		// SendMessage calls the method by name, private ones included. With DontRequireReceiver a
		// missing method raises no error, and an empty name or a null receiver skips the call.
		m_eventReceiver.SendMessage(m_funcOk, SendMessageOptions.DontRequireReceiver);
	}

	public void OnButton_Cancel()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		Close();

		if (SingletonMono<StageMgr>.Instance.IsShowMenu == false)
		{
			SingletonMono<StageMgr>.Instance.TimeScale(1);
		}

		if (m_eventReceiver == null || string.IsNullOrEmpty(m_funcCancel) == true)
		{
			return;
		}

		m_eventReceiver.SendMessage(m_funcCancel, SendMessageOptions.DontRequireReceiver);
	}
}

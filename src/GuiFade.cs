/*
 * Plays a full-screen alpha fade in and then out, notifying a receiver object by message name at
 * the end of each half. Play stores the receiver and names and starts the fade-in. Each call to
 * OnFinish advances the sequence according to m_eType: after fade-in it sends the first message
 * and starts the fade-out a frame later. After fade-out it sends the second message, stops the
 * tween and closes the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuiFade : SingletonUi<GuiFade>
{
	public enum EType
	{
		FadeIn,
		FadeOut
	};

	[SerializeField] private TweenAlpha m_tweenAlpha;

	private EType m_eType;

	private GameObject m_receiver = null;
	private string m_funcFadeIn = string.Empty;
	private string m_funcFadeOut = string.Empty;

	#region public

	public void Play(GameObject receiver, string funcFadeIn, string funcFadeOut)
	{
		m_receiver = receiver;
		m_funcFadeIn = funcFadeIn;
		m_funcFadeOut = funcFadeOut;

		FadeIn();
	}

	private void FadeIn()
	{
		m_eType = EType.FadeIn;
		// The direction is set before ResetToBeginning, so the tween rewinds to the start of that
		// direction even if it was mid-play.
		m_tweenAlpha.PlayForward();
		m_tweenAlpha.ResetToBeginning();
		m_tweenAlpha.enabled = true;
	}

	private void FadeOut()
	{
		m_eType = EType.FadeOut;

		m_tweenAlpha.PlayReverse();
		m_tweenAlpha.ResetToBeginning();
		m_tweenAlpha.enabled = true;
	}

	public void OnFinish()
	{
		if (m_eType == EType.FadeIn)
		{
			if ((m_receiver != null) && (string.IsNullOrEmpty(m_funcFadeIn) == false))
			{
				// A receiver without that method is ignored rather than raising an error.
				m_receiver.SendMessage(m_funcFadeIn, SendMessageOptions.DontRequireReceiver);
			}

			// The fade-out starts one frame later, after the fade-in message has been handled.
			StartCoroutine(DelayFadeOut());
		}
		else if (m_eType == EType.FadeOut)
		{
			if ((m_receiver != null) && (string.IsNullOrEmpty(m_funcFadeOut) == false))
			{
				m_receiver.SendMessage(m_funcFadeOut, SendMessageOptions.DontRequireReceiver);
			}

			m_tweenAlpha.enabled = false;
			Close();
		}
	}

	private System.Collections.IEnumerator DelayFadeOut()
	{
		yield return null;

		FadeOut();
	}

	#endregion public
}

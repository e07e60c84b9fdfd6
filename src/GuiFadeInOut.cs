/*
 * Plays a scale tween forward or in reverse and records the last direction in IsFadeOut; the flag
 * updates even when no tween is assigned.
 */
using UnityEngine;

public class GuiFadeInOut : MonoBehaviour
{
	[SerializeField] private TweenScale m_tweenScale;
	private bool m_isFadeOut;
	public bool IsFadeOut { get { return m_isFadeOut; } }

	#region public

	public void FadeIn()
	{
		m_isFadeOut = false;
		if (m_tweenScale != null)
		{
			m_tweenScale.PlayForward();
			m_tweenScale.ResetToBeginning();
			m_tweenScale.enabled = true;
		}
	}

	public void FadeOut()
	{
		m_isFadeOut = true;
		if (m_tweenScale != null)
		{
			m_tweenScale.PlayReverse();
			m_tweenScale.ResetToBeginning();
			m_tweenScale.enabled = true;
		}
	}

	#endregion public
}

/*
 * Shows a floor banner: Play opens the panel, sets the text and fades it in. When the forward
 * tween finishes, OnFinish waits one second and reverses it; when the reverse finishes, the panel
 * closes. m_forward records which half is running.
 */
using UnityEngine;
using System.Collections;

public class GuiFloor : SingletonUi<GuiFloor>
{
	[SerializeField] private TweenAlpha m_tweenAlpha;
	[SerializeField] private UILabel m_labelFloor;

	private bool m_forward = true;

	#region public

	public void Play(string floor)
	{
		this.Open();

		m_forward = true;
		m_tweenAlpha.PlayForward();
		m_tweenAlpha.ResetToBeginning();
		m_tweenAlpha.enabled = true;

		m_labelFloor.text = floor;
	}

	public void Stop()
	{
		m_forward = false;
		m_tweenAlpha.PlayReverse();
		m_tweenAlpha.ResetToBeginning();
		m_tweenAlpha.enabled = true;
	}

	private IEnumerator StopDelay(float time)
	{
		// WaitForSeconds counts Unity's scaled time, not the TimeMgr game timer.
		yield return new WaitForSeconds(time);
		Stop();
	}

	public void OnFinish()
	{
		if (m_forward == true)
		{
			StartCoroutine(StopDelay(1f));
		}
		else
		{
			this.Close();
		}
	}

	#endregion public
}

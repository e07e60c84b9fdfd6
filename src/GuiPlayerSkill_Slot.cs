/*
 * Cooldown overlay for one skill button. Play fills the radial sprite and shows the remaining
 * seconds. Update drains both with game time each frame, and at zero it hides the label and plays
 * a flash tween.
 */
using UnityEngine;

public class GuiPlayerSkill_Slot : MonoBehaviour 
{
	[SerializeField] private UISprite m_sprCoolTime;
	[SerializeField] private TweenAlpha m_tweenFlash;
	[SerializeField] private UILabel m_labelCoolTime;

	private float m_curCoolTime = 0.0f;
	private float m_coolTime = 5.0f;

	public bool IsCoolTime()
	{
		if(m_curCoolTime > 0)
		{
			return true;
		}
		return false;
	}

	void Awake()
	{
		m_labelCoolTime.gameObject.SetActive( false );
	}

	public void Play(float coolTime)
	{
		m_coolTime = coolTime;
		m_curCoolTime = m_coolTime;
		m_sprCoolTime.fillAmount = 1.0f;
		m_labelCoolTime.gameObject.SetActive( true );
		m_labelCoolTime.text = string.Format( "{0:0.0}", m_curCoolTime );
	}

	void PlayFlash()
	{
		m_tweenFlash.gameObject.SetActive(true);
		m_tweenFlash.PlayForward();
		m_tweenFlash.ResetToBeginning();
		m_tweenFlash.enabled = true;
	}

	// Update is called once per frame
	void Update () 
	{
		if(m_curCoolTime > 0)
		{
			float dt = Singleton<TimeMgr>.Instance.GetDeltaTime( "Game" );
			m_curCoolTime -= dt;
			// Fill is the remaining fraction. Example: a 5 second cooldown with 2 seconds elapsed
			// gives 0.6 and shows 3.0.
			m_sprCoolTime.fillAmount = m_curCoolTime / m_coolTime;
			m_labelCoolTime.text = string.Format( "{0:0.0}", m_curCoolTime );

			if(m_curCoolTime <= 0)
			{
				// The last frame's subtraction can push the time below zero, so the fill is pinned
				// to 0.
				m_sprCoolTime.fillAmount = 0.0f;
				m_labelCoolTime.gameObject.SetActive( false );
				PlayFlash();
			}
		}
	}
}

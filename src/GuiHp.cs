/*
 * Draws a health bar over a unit, repositioned and refilled every LateUpdate from the unit's
 * current and maximum HP. Player-side bars (type 1) stay up indefinitely; others hide after
 * m_lifeTime seconds of game time. Any bar hides once the unit reaches Death or End. Stop
 * deactivates the bar and tells the unit through OnStopHp. Calling Play again restarts the
 * countdown, because Init zeroes the timer.
 */
using UnityEngine;

public class GuiHp : MonoBehaviour
{
	// UI
	private UISprite m_spriteHp;

	// Base
	private Camera m_uiCamera = null;
	private Unit m_unit = null;
	private float m_currentTime = 0f;
	[SerializeField] private float m_lifeTime = 1f;
	/// <summary>
	/// World-space height added above the unit's transform before projecting to the UI camera.
	/// </summary>
	[SerializeField] private float m_offsetY;

	// Pos
	private Vector3 m_pos = Vector3.zero;

	// Type(None / Player / Monster)
	private int m_type = 0;

	#region public

	public int Type { get { return m_type; } }

	private void Init()
	{
		// Base
		m_unit = null;
		m_currentTime = 0f;
		m_type = 0;

		if (m_spriteHp == null)
		{
			m_spriteHp = gameObject.GetComponent<UISprite>();
		}

		if (m_uiCamera == null)
		{
			GameObject obj = GameObject.Find("UI Root/Camera");
			if (obj != null)
			{
				m_uiCamera = obj.GetComponent<Camera>();
			}
		}
	}

	public void Play(Unit unit)
	{
		Init();

		this.gameObject.SetActive(true);

		m_unit = unit;

		// Pos
		if (m_unit.GetComponent<Player>() != null)
		{
			m_type = 1;
			m_pos = m_unit.GetComponent<Player>().Collider.transform.position;
		}
		else if (m_unit.GetComponent<Monster>() != null)
		{
			Monster monster = unit.GetComponent<Monster>();
			if (monster.IsPet == true)
			{
				m_type = 1;
			}
			else
			{
				m_type = 2;
			}

			m_pos = monster.Collider.transform.position;
		}
		
		SetPos(m_offsetY);
	}

	public void Stop()
	{
		this.gameObject.SetActive(false);

		if (m_unit != null)
		{
			m_unit.OnStopHp();
		}
	}

	private void SetHp(int curHp, int maxHp)
	{
		if (m_unit == null || m_spriteHp == null) return;

		// The fill is the HP ratio; 30 of 120 gives 0.25, a quarter-filled bar.
		m_spriteHp.fillAmount = (float)curHp / (float)maxHp;
	}

	private void SetPos(float offsetY)
	{
		// Reads the unit's transform each frame, so the bar follows a moving unit.
		m_pos = m_unit.transform.position;
		m_pos.y += offsetY;
		m_pos = Camera.main.WorldToViewportPoint(m_pos);
		m_pos = m_uiCamera.ViewportToWorldPoint(m_pos);
		m_pos.z = 0f;
		this.gameObject.transform.position = m_pos;
	}

	private void LateUpdate()
	{
		if (m_unit == null) return;
		if (m_uiCamera == null) return;

		// Only bars that are not player side can time out; their timer also only advances for
		// them.
		if (m_type != 1 && m_currentTime > m_lifeTime)
		{
			Stop();
			return;
		}

		// Checked after the timeout, so either condition hides the bar and calls OnStopHp.
		if (m_unit.State == Unit.EState.Death ||
			m_unit.State == Unit.EState.End)
		{
			Stop();
			return;
		}

		SetPos(m_offsetY);
		SetHp(m_unit.CurHp, m_unit.Hp);

		float deltaTime = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");
		if (m_type != 1) m_currentTime += deltaTime;
	}

	#endregion public
}

/*
 * Shows a floating damage number over a unit: Play sets the text, colour and side, then each
 * LateUpdate lifts and scales it along designer curves over m_lifeTime seconds of game time before
 * it deactivates itself. The unit's collider position is captured once at Play, so the number does
 * not follow a unit that moves. Each frame that world point is projected through the main camera
 * and placed in UI-camera space. Init runs at the start of every Play, clearing per-play state and
 * looking up the label and UI camera only if they are still unset.
 */
using UnityEngine;

public class GuiDamageNumber : MonoBehaviour
{
	// UI
	[SerializeField] private UILabel m_label;
	/// <summary>
	/// Sampled with normalised time 0 to 1; the result is added to the spawn height in world units.
	/// </summary>
	[SerializeField] private UnityEngine.AnimationCurve m_posCurve;
	/// <summary>
	/// Sampled the same way; the result is applied to all three axes, so a curve that starts at 0
	/// makes the number grow from nothing.
	/// </summary>
	[SerializeField] private UnityEngine.AnimationCurve m_scaleCurve;

	// Base
	private Camera m_uiCamera = null;
	private Unit m_unit = null;
	private float m_currentTime = 0f;
	[SerializeField] private float m_lifeTime = 1f;

	// Pos
	private Vector3 m_spawnPos = Vector3.zero;
	private Vector3 m_pos = Vector3.zero;

	// Scale
	private Vector3 m_scale = Vector3.one;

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

		if (m_label == null)
		{
			m_label = gameObject.GetComponent<UILabel>();
		}

		if (m_uiCamera == null)
		{
			// If no object exists at this path the camera stays null and LateUpdate does nothing.
			GameObject obj = GameObject.Find("UI Root/Camera");
			if (obj != null)
			{
				m_uiCamera = obj.GetComponent<Camera>();
			}
		}
	}

	private void OnEnable()
	{
		
	}

	public void Play(Unit unit, int damage, bool isCritical)
	{
		Init();

		this.gameObject.SetActive(true);

		m_unit = unit;

		m_label.text = damage.ToString();

		if (isCritical == true)
		{
			m_label.color = Color.yellow;
		}
		else
		{
			m_label.color = Color.white;
		}

		// Pos
		if (m_unit.GetComponent<Player>() != null)
		{
			m_type = 1;
			m_spawnPos = m_unit.GetComponent<Player>().Collider.transform.position;
		}
		else if (m_unit.GetComponent<Monster>() != null)
		{
			Monster monster = m_unit.GetComponent<Monster>();
			if (monster.IsPet == true)
			{
				m_type = 1;
			}
			else
			{
				m_type = 2;
			}
			
			m_spawnPos = monster.Collider.transform.position;
		}

		// Curve value 0 puts the number exactly on the collider with zero scale until the first
		// LateUpdate.
		SetPos(0f);
		SetScale(0f);
	}

	public void Stop()
	{
		this.gameObject.SetActive(false);
	}

	private void SetPos(float curve)
	{
		m_pos = m_spawnPos;
		m_pos.y += curve;
		// The main camera's viewport point (0 to 1 on each axis) is mapped back through the UI
		// camera, and z is zeroed so the label lies on the UI plane.
		m_pos = Camera.main.WorldToViewportPoint(m_pos);
		m_pos = m_uiCamera.ViewportToWorldPoint(m_pos);
		m_pos.z = 0f;
		this.gameObject.transform.position = m_pos;
	}

	private void SetScale(float curve)
	{
		m_scale.Set(curve, curve, curve);
		this.gameObject.transform.localScale = m_scale;
	}

	private void LateUpdate()
	{
		if (m_uiCamera == null) return;

		// Time is checked before it advances, so the curves are only sampled from 0 to 1. With a
		// life of 1 and 0.4-second frames, times 0, 0.4 and 0.8 are drawn, then 1.2 stops it.
		if (m_currentTime > m_lifeTime)
		{
			Stop();
			return;
		}

		float posCurve = m_posCurve.Evaluate(m_currentTime / m_lifeTime);
		float scaleCurve = m_scaleCurve.Evaluate(m_currentTime / m_lifeTime);
		SetPos(posCurve);
		SetScale(scaleCurve);

		// Advances with the rate TimeMgr reports for "Game", not Unity's frame delta.
		float deltaTime = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");
		m_currentTime += deltaTime;
	}

	#endregion public
}

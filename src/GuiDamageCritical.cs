/*
 * Floating critical-damage marker drawn in UI space above a unit. Play resets state, activates the
 * object, records whether the unit is friendly or hostile and where its collider sits, then places
 * the marker at scale 0. Each LateUpdate samples the position and scale curves by normalized
 * elapsed time, maps the raised world point through the main camera into the UI camera's space,
 * and deactivates the object once the lifetime has passed, so the same object can be played again.
 */
using UnityEngine;

public class GuiDamageCritical : MonoBehaviour
{
    [SerializeField]
    private float m_lifeTime = 1.0f;
    /// <summary>
    /// World position captured in Play; Init does not reset it, so a unit that is neither Player
    /// nor Monster reuses the previous spawn point.
    /// </summary>
    private Vector3 m_spawnPos = Vector3.zero;
    private Vector3 m_pos = Vector3.zero;
    private Vector3 m_scale = Vector3.one;

    [SerializeField]
    private AnimationCurve m_posCurve = null;
    [SerializeField]
    private AnimationCurve m_scaleCurve = null;

    private Camera m_uiCamera = null;

    private Unit m_unit = null;
    private float m_currentTime = 0;

    // 0 : 데미지 없음
    // 1 : 아군 데미지
    // 2 : 적군 데미지
    private int m_type = 0;

    public int Type
    {
        get { return m_type; }
    }

    private void Init()
    {
        m_unit = null;
        m_currentTime = 0;
        m_type = 0;

        if (m_uiCamera == null)
        {
            // Looked up by scene path once and cached; if it is not found, LateUpdate returns
            // early, so the marker neither animates nor stops.
            GameObject uiCameraObj = GameObject.Find("UI Root/Camera");

            if (uiCameraObj != null)
            {
                m_uiCamera = uiCameraObj.GetComponent<Camera>();
            }
        }
    }

    private void OnEnable()
    {

    }

    public void Play(Unit unit)
    {
        Init();

        gameObject.SetActive(true);
        m_unit = unit;

        // Players and pet monsters count as type 1, other monsters as 2; any other unit keeps type
        // 0.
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

        SetPos(0);
        SetScale(0);
    }

    public void Stop()
    {
        gameObject.SetActive(false);
    }

    private void SetPos(float curve)
    {
        m_pos = m_spawnPos;
        // The position curve value lifts the point in world units before projection.
        m_pos.y += curve;

        // World to main-camera viewport, then viewport to UI-camera world, so the marker follows
        // the unit on screen; z is flattened to 0 for the UI plane.
        m_pos = Camera.main.WorldToViewportPoint(m_pos);
        m_pos = m_uiCamera.ViewportToWorldPoint(m_pos);
        m_pos.z = 0f;

        gameObject.transform.position = m_pos;
    }

    private void SetScale(float curve)
    {
        m_scale.Set(curve, curve, curve);
        gameObject.transform.localScale = m_scale;
    }

    private void LateUpdate()
    {
        if (m_uiCamera == null)
            return;

        // Strictly greater, so a frame at exactly lifeTime is still drawn with both curves at 1.
        if (m_currentTime > m_lifeTime)
        {
            Stop();
            return;
        }

        // Normalized time: with lifeTime 1 and 0.25 s elapsed, both curves are sampled at 0.25.
        float posCurve = m_posCurve.Evaluate(m_currentTime / m_lifeTime);
        float scaleCurve = m_scaleCurve.Evaluate(m_currentTime / m_lifeTime);

        SetPos(posCurve);
        SetScale(scaleCurve);

        // Time advances after sampling, so the first frame uses 0; the "Game" clock from TimeMgr
        // sets the pace.
        float deltaTime = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");
        m_currentTime += deltaTime;
    }
}

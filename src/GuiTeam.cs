/*
 * Marker that follows a unit on screen. Play attaches it to a unit and positions it, and
 * LateUpdate re-projects the unit's position every frame. When the unit dies or ends, the marker
 * hides itself and notifies the unit through OnStopTeam.
 */
using UnityEngine;

public class GuiTeam : MonoBehaviour
{
    private Camera  m_uiCamera;

    private Unit    m_unit;
    [SerializeField]
    private float   m_offsetY = 0.0f;

    private Vector3 m_pos = Vector3.zero;

    private void Init()
    {
        m_unit = null;

        if (m_uiCamera == null)
        {
            // The UI camera is found once by its scene path; LateUpdate does nothing while it is
            // missing.
            GameObject obj = GameObject.Find("UI Root/Camera");
            if (obj != null)
                m_uiCamera = obj.GetComponent<Camera>();
        }
    }

    public void Play(Unit unit)
    {
        Init();
        gameObject.SetActive(true);
        m_unit = unit;

        if (m_unit.GetComponent<Monster>() != null)
        {
            Monster monster = unit.GetComponent<Monster>();
            m_pos = monster.Collider.transform.position;
        }
        SetPos(m_offsetY);
    }

    public void Stop()
    {
        gameObject.SetActive(false);

        if (m_unit != null)
        {
            m_unit.OnStopTeam();
        }
    }

    private void SetPos(float offsetY)
    {
        // The world position, raised by offsetY, is projected by the main camera into viewport
        // coordinates and then back into UI camera space. It is then set to z 0 so the marker sits
        // on the UI plane.
        m_pos = m_unit.transform.position;
        m_pos.y += offsetY;
        m_pos = Camera.main.WorldToViewportPoint(m_pos);
        m_pos = m_uiCamera.ViewportToWorldPoint(m_pos);
        m_pos.z = 0.0f;
        this.gameObject.transform.position = m_pos;
    }

    void LateUpdate()
    {
        if (m_unit == null)
            return;

        if (m_uiCamera == null)
            return;

        if (m_unit.State == Unit.EState.Death ||
            m_unit.State == Unit.EState.End)
        {
            Stop();
            return;
        }

        SetPos(m_offsetY);

    }
}

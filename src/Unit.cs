/*
 * Base component for every character. It drives animation through either an Animator integer
 * parameter or the legacy Animation component, and runs a state machine whose states are
 * coroutines started by name as "State_" plus the EState value, which subclasses must define.
 * UpdateUnit, PostUpdate and UpdateKnockBack all read the "Game" delta time from TimeMgr: one
 * tracks time in the current state, one counts down attack cooldown and hit-flash timers, and one
 * slides the rigidbody along the ground during a knockback. InitState resets everything and enters
 * Init, and ChangeState moves between states.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour
{
    public enum EShot
    {
        Null = 0,
        KnockBack,
    }

    public enum EState
    {
        Init = 0,
        Intro,
        Idle,
        Move,
        MoveNavi,
        Attack,
        Skill,
        Damage,
        Death,
        Dash,
        KnockBack,
        End,
    }

    /// <summary>
    /// PostUpdate only restores rim values on materials whose shader has exactly this name, writing
    /// the two float properties named below.
    /// </summary>
    protected const string m_rimLightName = "Custom/rimlight";
    protected const string m_rimPowerName = "_RimPower";
    protected const string m_rimIntensityName = "_RimIntensity";

    /// <summary>
    /// A unit may carry either component. SetAnimation uses the Animator when it is present,
    /// IsAnimPlay checks the legacy Animation first, and TimeScale updates both.
    /// </summary>
    protected Animator m_animator;
    protected Animation m_ani;
    /// <summary>
    /// Seconds spent in the current state: UpdateUnit adds to it, and ChangeState and InitState set
    /// it back to 0.
    /// </summary>
    protected float    m_stateTime;
    /// <summary>
    /// Last name passed to SetAnimation, used to ignore repeat requests. InitState empties it so
    /// the next request is applied again.
    /// </summary>
    protected string   m_curAniName;
    protected string   m_curAniStateName;
    protected EState   m_eState;
    /// <summary>
    /// UpdateKnockBack sets this back to Null once a knockback has run out and the unit is no
    /// longer in the KnockBack state.
    /// </summary>
    protected EShot    m_eShot;
    protected Collider m_collider;
    protected float    m_moveSpeed;
    protected Vector3  m_spawnPos;
    protected Quaternion m_spawnRot;
    protected string   m_attackName;
    /// <summary>
    /// PostUpdate counts this down by the frame's delta, so it can end slightly below zero.
    /// </summary>
    protected float    m_attackCoolTime;
    protected int      m_attackCount        = 1;
    protected int      m_skillSlot          = 1;
    /// <summary>
    /// InitState deactivates every object in this map that is still active.
    /// </summary>
    private Dictionary<string, GameObject> m_colliderList = new Dictionary<string, GameObject>();

    private Dictionary<string, int>     m_aniHashList = new Dictionary<string, int>();
    protected List<Material>            m_materialList = new List<Material>();
    /// <summary>
    /// While true, PostUpdate counts m_flashLifeTime down and, once it reaches zero, writes
    /// m_originRimPower and m_originRimIntensity back to the rim-light materials in m_materialList.
    /// </summary>
    protected bool      m_enableFlash;
    protected float     m_flashLifeTime;
    protected float     m_originRimPower   = 2f;
    protected float     m_originRimIntensity = 0.1f;
    protected float     m_flashRimPower;
    protected float     m_flashRimIntensity = 0.8f;

    protected GuiHp     m_guiHp;
    protected int       m_curHp;
    /// <summary>
    /// Maximum hit points, 5000 unless a subclass changes it; m_curHp holds the current value.
    /// </summary>
    protected int       m_hp = 5000;
    protected GuiTeam   m_guiTeam;
    /// <summary>
    /// UpdateKnockBack moves along m_knockBackDir at this speed only while both the speed and
    /// m_knockBackTime are above zero.
    /// </summary>
    protected float     m_knockBackSpeed;
    protected float     m_knockBackTime;
    protected Vector3   m_knockBackDir = Vector3.zero;

    public Collider     Collider { get { return m_collider; } }
    public string       AttackName { get { return m_attackName; } }
    public EState       State { get { return m_eState; } }
    public int          CurHp { get { return m_curHp; } }
    public int          Hp { get { return m_hp; } }

    public virtual void Init()
    {
        m_eState = EState.Init;
    }
    
    /// <summary>
    /// A scale of 0 freezes the unit's animations and 1 restores normal speed. For the legacy
    /// component every AnimationState gets the same speed.
    /// </summary>
    public virtual void TimeScale(float timeScale)
    {
        if (m_animator != null)
        {
            m_animator.speed = timeScale;
        }

        if (m_ani != null)
        {
            foreach (AnimationState state in m_ani)
            {
                if (state != null)
                {
                    state.speed = timeScale;
                }
            }
        }
    }

    /// <summary>
    /// Repeated calls with the current name do nothing, so this can be called every frame from a
    /// state coroutine without restarting the animation.
    /// </summary>
    public void SetAnimation(string name)
    {
        if (name.Equals(m_curAniName))
        {
            return;
        }

        m_curAniName      = name;
        m_curAniStateName = name;

        // With an Animator, the name is turned into a value for the controller's "animation"
        // integer parameter. The controller's transitions decide which clip plays.
        if (m_animator != null)
        {
            if (name.Equals("Idle"))
            {
                m_animator.SetInteger("animation", 3);
            }
            else if (name.Equals("Run"))
            {
                m_animator.SetInteger("animation", 10);
            }
            else if (name.Equals("Attack1"))
            {
                m_animator.SetInteger("animation", 25);
            }
            else if (name.Equals("Attack2"))
            {
                m_animator.SetInteger("animation", 26);
            }
            else if (name.Equals("Attack3"))
            {
                m_animator.SetInteger("animation", 24);
            }
            else if (name.Equals("Skill1"))
            {
                m_animator.SetInteger("animation", 30);
            }
            else if (name.Equals("Skill2"))
            {
                m_animator.SetInteger("animation", 31);
            }
            else if (name.Equals("Skill3"))
            {
                m_animator.SetInteger("animation", 32);
            }
            else if (name.Equals("Skill4"))
            {
                m_animator.SetInteger("animation", 33);
            }
            else if (name.Equals("Dash"))
            {
                m_animator.SetInteger("animation", 13);
            }
            else if (name.Equals("Damage"))
            {
                m_animator.SetInteger("animation", 4);
            }
            else if (name.Equals("Death"))
            {
                m_animator.SetInteger("animation", 5);
            }
            else
            {
                // An unmatched name leaves the parameter unchanged, but it is still stored as
                // m_curAniName, so asking for the same name again returns early.
                Log.LogDebug("Not Find Ani: " + name);
            }
        }
        else if (m_ani != null)
        {
            // Legacy path: crossfades over 0.1 seconds, only when a clip with this name exists and
            // is not already playing.
            if (m_ani[name] != null && !m_ani.IsPlaying(name))
            {
                m_ani.CrossFade(name, 0.1f);
            }
        }
    }

    /// <summary>
    /// Returns whether the requested animation is still running. It also returns true when there is
    /// no animation component at all.
    /// </summary>
    public bool IsAnimPlay()
    {
        if (m_ani != null)
        {
            return m_ani.isPlaying;
        }
        else if (m_animator != null)
        {
            // While the Animator is blending between states, or has not yet reached the state
            // named by m_curAniStateName, the animation counts as still playing.
            if (m_animator.IsInTransition(0) == false)
            {
                if (m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_curAniStateName) == true)
                {
                    // normalizedTime counts plays of the state, so it plays until it reaches 1. For
                    // example, a normalizedTime of 0.8 returns true.
                    return m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
                }
                else
                {
                    return true;
                }
            }
            
            return true;
        }

        return true;
    }

    /// <summary>
    /// Does nothing when the object has no Rigidbody.
    /// </summary>
    public void SetCollision(bool enable)
    {
        if (GetComponent<Rigidbody>() != null)
        {
            if (enable)
            {
                // Freezes all rotation and the Y position, leaving the body free to move only on X
                // and Z. Disabling collision freezes every axis.
                GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll & ~RigidbodyConstraints.FreezePositionX & ~RigidbodyConstraints.FreezePositionZ;
            }
            else
            {
                GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            }
        }
    }

    /// <summary>
    /// Remembers the spawn pose, activates the object and places it exactly at pos and rot.
    /// </summary>
    public virtual void Spawn(Vector3 pos, Quaternion rot)
    {
        m_spawnPos = pos;
        m_spawnRot = rot;

        gameObject.SetActive(true);
        gameObject.transform.position = pos;
        gameObject.transform.rotation = rot;

        GetGroundPos(ref pos);
    }

    /// <summary>
    /// Returns true when the straight move from the current position to nextPos crosses anything on
    /// the "Wall" layer.
    /// </summary>
    protected bool IsCollisionWall(Vector3 nextPos)
    {
        // A zero-length move counts as blocked, which also keeps the raycast below from using a
        // zero direction.
        if (transform.position == nextPos)
        {
            return true;
        }
        
        Vector3 pos = transform.position;
        Vector3 dir = nextPos - pos;
        int layerMask = 1 << LayerMask.NameToLayer("Wall");
        Ray ray = new Ray(pos, dir.normalized);
        RaycastHit hit;

        // The ray length is the move distance. For example, moving from (0,0,0) to (3,0,4) tests 5
        // units of wall.
        if (Physics.Raycast(ray, out hit, dir.magnitude, layerMask))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// On a hit, pos is replaced with the ground point and the method returns true. On a miss, pos
    /// is left unchanged and it returns false.
    /// </summary>
    protected bool GetGroundPos(ref Vector3 pos)
    {
        Vector3 hitPos = pos;
        // Starting 5 units above pos and casting 50 units down finds "World" ground between 5
        // units above and 45 units below the original height.
        hitPos.y += 5f;
        int layerMask = 1 << LayerMask.NameToLayer("World");
        Ray ray = new Ray(hitPos, Vector3.down);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, 50f, layerMask))
        {
            pos = hit.point;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Subclasses should call this each frame so m_stateTime tracks time spent in the current
    /// state.
    /// </summary>
    protected virtual void UpdateUnit()
    {
        float deltaTime = TimeMgr.Instance.GetDeltaTime("Game");
        m_stateTime    += deltaTime;
    }

    /// <summary>
    /// Per-frame timer work that comes after the unit's state logic. The flash restore only touches
    /// materials using the rim-light shader.
    /// </summary>
    protected virtual void PostUpdate()
    {
        float deltaTime = TimeMgr.Instance.GetDeltaTime("Game");

        if (m_attackCoolTime > 0f)
        {
            m_attackCoolTime -= deltaTime;
        }

        if (m_enableFlash == true)
        {
            if (m_flashLifeTime > 0f)
            {
                m_flashLifeTime -= deltaTime;
            }

            if (m_flashLifeTime <= 0f)
            {
                m_enableFlash = false;

                for (int i = 0; i < m_materialList.Count; i++)
                {
                    if (m_materialList[i].shader.name.Equals(m_rimLightName))
                    {
                        m_materialList[i].SetFloat(m_rimPowerName, m_originRimPower);
                        m_materialList[i].SetFloat(m_rimIntensityName, m_originRimIntensity);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Requires a Rigidbody while a knockback is active. Movement uses the fixed delta, but the
    /// remaining time counts down by the normal delta.
    /// </summary>
    protected void UpdateKnockBack()
    {
        float deltaTime      = TimeMgr.Instance.GetDeltaTime("Game");
        float fixedDeltaTime = TimeMgr.Instance.GetFixedDeltaTime("Game");
        if (m_knockBackSpeed > 0f && m_knockBackTime > 0f)
        {
            // Each call moves speed times fixed delta along the direction. For example, speed 10
            // with a fixed delta of 0.02 gives 0.2 units, snapped to the ground when ground is
            // found.
            Vector3 pos = transform.position + (m_knockBackDir * m_knockBackSpeed * fixedDeltaTime);
            GetGroundPos(ref pos);
            GetComponent<Rigidbody>().MovePosition(pos);
        }
        else if (m_eState == EState.KnockBack)
        {
            // This sets the field directly rather than calling ChangeState, so no State_Idle
            // coroutine is started and m_stateTime keeps counting.
            m_eState = EState.Idle;
        }
        else
        {
            // Reached only on a later call, after the state has already left KnockBack, so the
            // shot type clears one call after the knockback ends.
            m_eShot = EShot.Null;
        }

        if (m_knockBackTime > 0f)
        {
            m_knockBackTime -= deltaTime;
        }
    }

    /// <summary>
    /// Full reset back to the Init state: clears animation tracking, speed and the animation hash
    /// cache, and hides every active object in m_colliderList.
    /// </summary>
    protected virtual void InitState()
    {
        m_stateTime       = 0f;
        m_eState          = EState.Init;
        m_curAniName      = string.Empty;
        m_curAniStateName = string.Empty;
        m_moveSpeed       = 0f;
        m_aniHashList.Clear();

        foreach (KeyValuePair<string, GameObject> colliderItem in m_colliderList)
        {
            if (colliderItem.Value.activeSelf == true)
            {
                colliderItem.Value.SetActive(false);
            }
        }

        // Stopping all coroutines first ends whatever state coroutine was running before
        // State_Init starts. StartCoroutine by name needs a State_Init method on this object.
        StopAllCoroutines();
        StartCoroutine("State_" + m_eState.ToString());
    }

    /// <summary>
    /// This does not stop coroutines that are already running. An earlier state coroutine keeps
    /// going until it ends on its own, so state coroutines should check m_eState.
    /// </summary>
    protected void ChangeState(EState eState)
    {
        m_stateTime = 0f;
        m_eState    = eState;
        StartCoroutine("State_" + m_eState.ToString());
    }

    /// <summary>
    /// Drops the reference to the health bar GUI so the unit no longer points at it.
    /// </summary>
    public void OnStopHp()
    {
        m_guiHp = null;
    }

    public void OnStopTeam()
    {
        m_guiTeam = null;
    }
}

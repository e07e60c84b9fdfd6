/*
 * Drives the player hero as a coroutine state machine built on Unit: each State_ coroutine loops
 * while m_eState keeps its value, calls UpdateUnit and PostUpdate every frame, then passes the new
 * state to ChangeState. UpdateUnit turns mouse raycasts into a target monster or a ground point
 * and moves the hero with the NavMeshAgent. Once the hero is within m_attackRange it switches to
 * Attack, or to a random ready skill when auto skill is on. Attack and Skill read frame timings
 * from the FSM table keyed by this object's name and state, and use them to toggle named hit
 * colliders and fire effects, shots and sounds from the child lists built in Awake. OnTriggerEnter
 * applies incoming monster hits with dodge and critical rolls and writes HP back to user data, and
 * RefreshWeapon swaps the weapon model and its trail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : Unit {
	private NavMeshAgent m_naviMeshAgent;
	private TableHero.Param m_heroData;

	[SerializeField]
	private Transform m_weaponR;
	[SerializeField]
	private Trail m_trail;

	/// <summary>
	/// Monster being chased or attacked. It is cleared when it dies or when the ground is clicked,
	/// and Update keeps the targeting marker on it.
	/// </summary>
	private Unit m_targetUnit;
	private Vector3 m_movePos = Vector3.zero;
	private Vector3 m_velocity = Vector3.zero;
	private Vector3 m_rigidVelocity = Vector3.zero;
	private Vector3 m_naviTargetPos = Vector3.zero;

	/// <summary>
	/// Set when a click arrives during Attack or Skill, so the move waits until the current
	/// animation ends. State_Attack and State_Skill consume it.
	/// </summary>
	private bool m_isReserveTargetMove;

	private bool m_isAutoAttack;
	private bool m_isAutoSkill;

	/// <summary>
	/// Seconds until auto skill may cast again. It is reset to 1.5 after a cast and counted down
	/// with the "Game" delta time.
	/// </summary>
	private float m_autoSkillCoolTime;

	/// <summary>
	/// Keys are child names under "Collider", matched against the Collider column of FSM rows.
	/// Dictionary.Add throws in Awake if two children share a name.
	/// </summary>
	private Dictionary<string, GameObject> m_colliderList = new Dictionary<string, GameObject>();
	/// <summary>
	/// Keys are child names under "Effect". State_Skill looks up the skill name (for example
	/// "Skill2") here for the effect start position, so every skill with an effect needs a matching
	/// child.
	/// </summary>
	private Dictionary<string, GameObject> m_effectList = new Dictionary<string, GameObject>();
	/// <summary>
	/// Keys are child names under "Shot". A skill fires its projectile from the child named after
	/// the skill, and skips the shot when no such child exists.
	/// </summary>
	private Dictionary<string, GameObject> m_shotList = new Dictionary<string, GameObject>();

	/// <summary>
	/// Straight-line distance, height included, at which chasing stops and attacking begins.
	/// </summary>
	[SerializeField]
	private float m_attackRange = 1.0f;
	[SerializeField]
	private Color m_attackRangeColor = Color.white;

	/// <summary>
	/// Ground point stored when a click lands during Attack or Skill. It becomes the nav
	/// destination after the animation if no live target remains.
	/// </summary>
	private Vector3 m_targetMovePos = Vector3.zero;

	/// <summary>
	/// One lazily created marker shared by target clicks and ground clicks.
	/// </summary>
	private Effect m_effectTargeting;

	public TableHero.Param HeroData {
		get { return m_heroData; }
		set { m_heroData = value; }
	}

	public bool IsAutoAttack {
		get { return m_isAutoAttack; }
		set { m_isAutoAttack = value; }
	}
	public bool IsAutoSkill {
		get { return m_isAutoSkill; }
		set { m_isAutoSkill = value; }
	}

	public override void Init() {
		base.Init();
	}

	/// <summary>
	/// Returns the cached marker, or loads and instantiates "Effect/Targeting" inactive.
	/// SetTargeting and DisableTargeting do nothing until this has run once.
	/// </summary>
	public Effect CreateTargeting() {
		if (m_effectTargeting != null) {
			return m_effectTargeting;
		}

		GameObject prefab = SingletonMono<AssetBundleMgr>.Instance.Load("Effect/Targeting", typeof(GameObject)) as GameObject;
		GameObject go = Object.Instantiate(prefab);
		if (go == null) {
			return null;
		}
		go.SetActive(false);

		m_effectTargeting = go.GetComponent<Effect>();

		return m_effectTargeting;
	}

	void DisableTargeting() {
		if (m_effectTargeting == null) {
			return;
		}

		m_effectTargeting.gameObject.SetActive(false);
	}

	/// <summary>
	/// Activates the marker on first use and moves it to the given point.
	/// </summary>
	void SetTargeting(Vector3 pos) {
		if (m_effectTargeting == null) {
			return;
		}

		if (!m_effectTargeting.gameObject.activeSelf) {
			m_effectTargeting.gameObject.SetActive(true);
		}
		m_effectTargeting.gameObject.transform.position = pos;
	}

	private void OnEnable() {
	}

	/// <summary>
	/// Wires components and child lists. The "MoveCollider", "Collider", "Effect" and "Shot"
	/// children must exist, because their Find results are used without a null check.
	/// </summary>
	void Awake() {
		//Rigidbody
		if (GetComponent<Rigidbody>() != null) {
			// The body stays non-kinematic so MovePosition lunges and the collision velocity
			// resets act physically. Collision stays off until State_Init turns it on.
			this.GetComponent<Rigidbody>().isKinematic = false;
			SetCollision(false);
		}

		//NavMeshAgent
		m_naviMeshAgent = GetComponent<NavMeshAgent>();
		if(m_naviMeshAgent != null) {
			// The agent stays off until Spawn, and afterwards it is enabled only while navigating.
			m_naviMeshAgent.enabled = false;
			m_naviMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
		}

		//Ani
		if (transform.Find("Model") != null) {
			m_ani = transform.Find("Model").GetComponent<Animation>();
		}

		if (transform.Find("Model") != null) {
			m_animator = transform.Find("Model").GetComponent<Animator>();
		}

		//Collider
		m_collider = transform.Find("MoveCollider").GetComponent<Collider>();
		if (m_collider != null) {
			m_collider.gameObject.layer = LayerMask.NameToLayer("ColliderPlayer");
		}
		m_colliderList.Clear();
		Transform colliderTransform = transform.Find("Collider");
		foreach(Transform child in colliderTransform) {
			m_colliderList.Add(child.name, child.gameObject);
			// Hit colliders start inactive; the attack states turn them on only inside their frame
			// windows.
			child.gameObject.SetActive(false);
		}

		//Effect
		m_effectList.Clear();
		Transform effectTransform = transform.Find("Effect");
		foreach(Transform child in effectTransform) {
			child.gameObject.SetActive(false);

			m_effectList.Add(child.name, child.gameObject);
		}

		//Shot
		m_shotList.Clear();
		Transform shotTransform = transform.Find("Shot");
		foreach(Transform child in shotTransform) {
			// Shot children stay active, because only their positions are read.
			m_shotList.Add(child.name, child.gameObject);
		}

		//Weapon
		if (m_trail != null) {
			m_trail.enabled = false;
		}
	}

	void Start () {
	}

	/// <summary>
	/// The marker was instantiated without a parent, so it is destroyed here explicitly along with
	/// stopping the HP gauge.
	/// </summary>
	void OnDestroy() {
		if (m_guiHp != null) {
			m_guiHp.Stop ();
			m_guiHp = null;
		}

		if (m_effectTargeting != null) {
			UnityEngine.Object.DestroyImmediate(m_effectTargeting.gameObject);
			m_effectTargeting = null;
		}
	}

	/// <summary>
	/// Agent speed equals hero move speed times the time scale, so slow motion also slows
	/// navigation. For example, speed 4 at scale 0.5 gives 2.
	/// </summary>
	public override void TimeScale(float timeScale) {
		base.TimeScale (timeScale);

		if (m_naviMeshAgent != null) {
			m_naviMeshAgent.speed = Func.GetPlayerMoveSpeed(m_heroData) * timeScale;
		}
	}

	void Update () {
		if (m_targetUnit != null) {
			// Runs every frame so the marker follows a moving target.
			SetTargeting (m_targetUnit.transform.position);
		}
	}

	void FixedUpdate() {
	}

	/// <summary>
	/// Every state coroutine calls this each frame. Input is therefore read even in Damage,
	/// KnockBack and Death, while the movement logic below runs only in Idle, MoveNavi, Attack and
	/// Skill.
	/// </summary>
	protected override void UpdateUnit() {
		base.UpdateUnit();

		// This first raycast only retargets to a live, non-pet monster, whatever the current
		// state.
		if(Input.GetMouseButton(0) && !Singleton<GuiMgr>.Instance.IsPicking()) {
			LayerMask layerMask = 1 << LayerMask.NameToLayer("World");
			// Masking with 31 keeps the shift count within an int's 32 bits.
			layerMask |= (1 << (LayerMask.NameToLayer("Collider") & 31 ));
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit info;
			if(Physics.Raycast(ray,out info, 1000.0f, layerMask)) {
				Monster monster = info.transform.GetComponent<Monster>();
				if (monster != null) {
					if (!monster.IsPet) {
						if (monster.State != EState.Death && monster.State != EState.End) {
							m_targetUnit = monster;
						}
					}
				}
			}
		}

        // Damage, KnockBack, Death and End never start moves or attacks.
        if (m_eState == EState.Idle || m_eState == EState.MoveNavi || m_eState == EState.Attack || m_eState == EState.Skill) {
			if(m_targetUnit != null) {
				if (m_targetUnit.State == EState.Death || m_targetUnit.State == EState.End) {
					m_targetUnit = null;
				}
			}

			// Auto attack asks UnitManager for a new target only while idle with none.
			if (m_eState == EState.Idle && m_isAutoAttack && m_targetUnit == null) {
				m_targetUnit = SingletonMono<UnitManager>.Instance.FindTargetMonster();
			}

			if (Input.GetMouseButton(0) && !Singleton<GuiMgr>.Instance.IsPicking()) { // 鼠标按键控制
				LayerMask layerMask = 1 << LayerMask.NameToLayer("World");
				layerMask |= 1 << (LayerMask.NameToLayer("Collider") & 31);
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit info;
				if(Physics.Raycast(ray,out info, 1000.0f, layerMask)) {
					Monster monster = info.transform.GetComponent<Monster>();
					if (monster != null && !monster.IsPet) {
						m_targetUnit = monster;
						// During Attack or Skill the move is only reserved; otherwise navigation
						// starts at once.
						if (m_eState == EState.Attack || m_eState == EState.Skill) {
							m_isReserveTargetMove = true;
						} else {
							m_isReserveTargetMove = false;
							m_naviMeshAgent.enabled = true;
							m_naviMeshAgent.SetDestination(m_targetUnit.transform.position);
							m_eState = EState.MoveNavi;
						}

						SetTargeting(m_targetUnit.transform.position);
					} else {
						// A click on ground or on anything that is not a valid monster drops the
						// target and walks to the hit point.
						m_targetUnit = null;
						if (m_eState == EState.Attack || m_eState == EState.Skill) {
							m_isReserveTargetMove = true;
							m_targetMovePos = info.point;

							SetTargeting(info.point);
						} else {
							m_isReserveTargetMove = false;
							m_naviMeshAgent.enabled = true;
							m_naviMeshAgent.SetDestination(info.point);
							m_eState = EState.MoveNavi;

							SetTargeting(info.point);
						}
					}
				}
			}

			// Skill is excluded here so a cast is never replaced by a new attack decision.
			if (m_eState == EState.Idle || m_eState == EState.MoveNavi || m_eState == EState.Attack) {
				if (m_targetUnit != null && m_targetUnit.CurHp > 0) {
					float dis = Vector3.Distance(transform.position, m_targetUnit.transform.position);
					// Out of range while in Attack does not leave the combo; State_Attack decides
					// when it ends. For example, with range 1.0 and distance 1.3 while idle, the
					// hero navigates toward the target.
					if (dis > m_attackRange) {
						if (m_eState == EState.Idle || m_eState == EState.MoveNavi) {
							m_naviMeshAgent.enabled = true;
							m_naviMeshAgent.SetDestination(m_targetUnit.transform.position);
							m_eState = EState.MoveNavi;
						}
					} else {
						bool isSkill = false;
						// Auto skill is tried first; if it casts, the normal attack is skipped
						// this frame.
						if (m_isAutoSkill) {
							isSkill = UpdateAutoSkill();
						}

						if (!isSkill) {
							// Attack starts only once m_attackCoolTime has run down to zero or
							// below.
							if (m_attackCoolTime <= 0.0f) {
								m_eState = EState.Attack;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Collects skill slots 1 to 4 not on GUI cooldown, casts a random one and locks auto skill for
	/// 1.5 seconds. It returns true only when a cast happened. For example, with slots 2 and 4
	/// ready, Range(0, 2) gives index 0 or 1, so slot 2 or 4 is cast.
	/// </summary>
	bool UpdateAutoSkill() {
		if (m_autoSkillCoolTime <= 0.0f) {
			List<int> tmpList = new List<int>();
			tmpList.Clear ();
			for (int i = 1; i <= 4; ++ i) {
				if (!SingletonMono<GuiPlayerSkill>.Instance.IsCoolTime(i)) {
					tmpList.Add (i);
				}
			}

			if (tmpList.Count > 0) {
				// Integer Random.Range excludes the upper bound, so every index stays valid.
				int ranIndex = UnityEngine.Random.Range(0, tmpList.Count);
				int skillSlot = tmpList[ranIndex];

				UseSkill(skillSlot);

				m_autoSkillCoolTime =  1.5f;
				return true;
			}
		}

		// The countdown keeps going below zero, which still passes the <= 0 check.
		float dt = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");
		m_autoSkillCoolTime -= dt;

		return false;
	}

	protected override void PostUpdate() {
		base.PostUpdate();
	}

	public override void Spawn(Vector3 pos, Quaternion rot) {
		base.Spawn(pos, rot);

		// The weapon is equipped before the agent and trail are set up, because ChangeWeapon
		// replaces m_trail.
		RefreshWeapon();

		m_naviMeshAgent.enabled = true;

		if (m_trail != null) {
			m_trail.enabled = false;
		}

		float timeScale = Singleton<TimeMgr>.Instance.GetTimeScale("Game");
		// m_heroData must be set before Spawn for the speed to apply; otherwise the agent keeps
		// its current speed.
		if (m_heroData != null) {
			m_naviMeshAgent.speed = (Func.GetPlayerMoveSpeed(m_heroData) * timeScale);
		}

		InitState();
	}

	/// <summary>
	/// The running state coroutine sees Idle at its next loop check and hands over through
	/// ChangeState.
	/// </summary>
	public void Rebirth() {
		m_targetUnit = null;
		m_eState = EState.Idle;
    }

    protected IEnumerator State_Init() {
		// Waits one frame before setting up, then disables the agent that Spawn enabled.
		yield return null;

		m_naviMeshAgent.enabled = false;

		if (m_trail != null) {
			m_trail.enabled = true;
			m_trail.ClearTrail();
		}

		m_hp = Func.GetPlayerHp(m_heroData);
		// A saved HP of zero or less means full health. For example, with max 500, a saved 0 gives
		// 500 and a saved 120 gives 120.
		if (Singleton<UserDataMgr>.Instance.m_db.heroHp <= 0) {
			m_curHp = m_hp;
		} else {
			m_curHp = Singleton<UserDataMgr>.Instance.m_db.heroHp;
		}

		if (m_guiHp == null) {
			m_guiHp = SingletonMono<HpMgr>.Instance.Play (this);
		}

		SetCollision(true);

		m_eState = EState.Idle;
		ChangeState(m_eState);
	}

	protected IEnumerator State_Idle() {
		SetAnimation("Idle");

		// Re-entering Idle reapplies the current game time scale to the agent speed.
		float timeScale = Singleton<TimeMgr>.Instance.GetTimeScale("Game");
		TimeScale(timeScale);

		// The marker is hidden only when there is no target, so a chased monster keeps its marker.
		if (m_targetUnit == null) {
			DisableTargeting();
		}

		while(m_eState == EState.Idle) {
			UpdateUnit();

			PostUpdate();

			yield return null;
		}

		ChangeState(m_eState);
	}

	protected IEnumerator State_MoveNavi() {
		SetAnimation("Run");
		// Collision is off while running and turned back on when leaving this state.
		SetCollision(false);

		while(m_eState == EState.MoveNavi) {
			UpdateUnit();

			// Unity's Vector3 equality allows only a tiny tolerance, so this ends only when the
			// agent stands practically on its destination.
			if (m_naviMeshAgent.destination == transform.position) {
				m_eState = EState.Idle;
			}

			PostUpdate();

			yield return null;
		}

		SetCollision(true);
		// The agent is disabled on exit so it cannot push the hero during attacks or hits.
		m_naviMeshAgent.enabled = false;
		ChangeState(m_eState);
	}

	protected IEnumerator State_Attack() {
		// m_attackCount, which is 1 to 3, selects "Attack1" to "Attack3".
		m_attackName = string.Format("Attack{0}", m_attackCount);
		SetAnimation(m_attackName);

		Vector3 unitPos = this.transform.position;
		// Snaps the hero to the ground before the swing.
		GetGroundPos(ref unitPos);
		this.transform.position = unitPos;

		// UpdateUnit enters Attack only with a target. The hero faces it horizontally so the lunge
		// goes toward it.
		Vector3 targetAt = m_targetUnit.transform.position;
		targetAt.y = transform.position.y;
		transform.LookAt(targetAt);

		// The table is keyed by this object's name, then "Attack", then the attack name. Row 0
		// holds the frame length, movement, trail, effect and sound settings, and any row may name
		// a hit collider.
		Dictionary<string, List<TableFsm.Param>> fsmList = SingletonMono<TableMgr>.Instance.m_tableFsm.m_listMap[gameObject.name][m_eState.ToString()];

		TableFsm.Param fsm = fsmList[m_attackName][0];
		// Frames become seconds: Frame 45 at a rate of 30 gives 1.5 seconds.
		float frameTime = fsm.Frame / AppDef.ANI_FRAME_RATE;
		float moveDelayTime = fsm.MoveStartFrame / AppDef.ANI_FRAME_RATE;
		float moveTime = fsm.MoveEndFrame / AppDef.ANI_FRAME_RATE;
		float moveSpeed = fsm.MoveSpeed;

		if (fsm.IsTrail) {
			if (m_trail != null && !m_trail.enabled) {
				m_trail.enabled = true;
			}
			if (m_trail != null) {
				m_trail.StartTrail();
			}
		}

		TableEffect.Param effectData = null;
		if (!string.IsNullOrEmpty(fsm.Effect)) {
			effectData = SingletonMono<TableMgr>.Instance.m_tableEffect.FindEffect(fsm.Effect);
		}

		bool isPlaySound = false;

		// Indices of rows whose window has closed, so a collider is not switched on again within
		// the same swing.
		List<int> disableCollider = new List<int>();
		disableCollider.Clear();
		
		while(m_eState == EState.Attack) {
			float dt = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");

			UpdateUnit();

			for (int i = 0; i < fsmList[m_attackName].Count; ++ i) {
				if (disableCollider.Contains(i)) {
					continue;
				}
				
				string colliderName = fsmList[m_attackName][i].Collider;
				if (string.IsNullOrEmpty(colliderName)) {
					continue;
				}

				float colliderStartTime = fsmList[m_attackName][i].ColliderStartFrame / AppDef.ANI_FRAME_RATE;
				float colliderEndTime = fsmList[m_attackName][i].ColliderEndFrame / AppDef.ANI_FRAME_RATE;

				// An inactive collider turns on inside [start, end]; an active one turns off after
				// end and is recorded. For example, frames 6 to 12 at 30 per second keep it live
				// from 0.2 to 0.4 seconds.
				if (m_colliderList.ContainsKey(colliderName)) {
					if (!(m_colliderList[colliderName].activeSelf)) {
						if (m_stateTime < colliderStartTime || m_stateTime > colliderEndTime) {
							continue;
						} 

						m_colliderList[colliderName].SetActive(true);
					} else {
						if (m_stateTime <= colliderEndTime) {
							continue;
						}

						disableCollider.Add(i);
						m_colliderList[colliderName].SetActive(false);
					}
				}
			}

			if (effectData != null) {
				if(m_stateTime > effectData.DelayFrame / AppDef.ANI_FRAME_RATE) {
					SingletonMono<EffectMgr>.Instance.Play(effectData, transform.position, transform);
					// Nulling the data makes the effect play only once per state entry.
					effectData = null;
				}
			}

			// Sound and voice play once per swing, after SoundFrame.
			if (!isPlaySound) {
				if(m_stateTime > fsm.SoundFrame / AppDef.ANI_FRAME_RATE) {
					isPlaySound = true;
					SingletonMono<SoundMgr>.Instance.Play(fsm.Sound);
					SingletonMono<SoundMgr>.Instance.Play(fsm.Voice);
				}
			}

			if (moveSpeed > 0.0f) {
				// The hero lunges forward at moveSpeed units per second during the move window.
				if (m_stateTime >= moveDelayTime && m_stateTime <= moveTime) {
					Vector3 pos = transform.position + transform.forward * (moveSpeed * dt);
					GetComponent<Rigidbody>().MovePosition(pos);
				}
			}

			// A swing ends when its animation stops or its Frame time passes.
			if (!IsAnimPlay() || m_stateTime > frameTime) {
				// A reserved move ends the combo at once and leaves through MoveNavi.
				if (m_isReserveTargetMove) {
					m_isReserveTargetMove = false;
					m_naviMeshAgent.enabled = true;
					if (m_targetUnit != null && m_targetUnit.CurHp > 0) {
						m_naviMeshAgent.SetDestination(m_targetUnit.transform.position);
					} else {
						m_naviMeshAgent.SetDestination(m_targetMovePos);
					}
					m_eState = EState.MoveNavi;
					break;
				} else {
					for (int i = 0; i < fsmList[m_attackName].Count; ++ i) {
						string colliderName = fsmList[m_attackName][i].Collider;
						if (string.IsNullOrEmpty(colliderName)) {
							continue;
						}

						if (m_colliderList.ContainsKey(colliderName)) {
							m_colliderList[colliderName].SetActive(false);
						}
					}
					disableCollider.Clear();

					// After the third hit the combo resets to 1 and returns to Idle. For example,
					// count 3 becomes 4, which is greater than 3, so it goes back to 1.
					m_attackCount ++;
					m_stateTime = 0.0f;

					if (m_targetUnit != null) {
						if (m_attackCount > 3) {
							m_attackCount = 1;
							m_eState = EState.Idle;
						} else {
							m_attackName = string.Format("Attack{0}", m_attackCount);
							SetAnimation(m_attackName);

							// Frame length, movement and sound settings are reloaded from the new
							// swing's first row.
							fsm = fsmList[m_attackName][0];
							frameTime = fsm.Frame / AppDef.ANI_FRAME_RATE;
							moveDelayTime = fsm.MoveStartFrame / AppDef.ANI_FRAME_RATE;
							moveTime = fsm.MoveEndFrame / AppDef.ANI_FRAME_RATE;
							moveSpeed = fsm.MoveSpeed;

							isPlaySound = false;
						}
					} else {
						// If the target was lost mid-combo, the hero returns to Idle.
						m_attackCount = 1;
						m_eState = EState.Idle;
					}
				}
			}

			PostUpdate();

			yield return null;
		}

		//Disable Collider
		for (int i = 0; i < fsmList[m_attackName].Count; ++ i) {
			string colliderName = fsmList[m_attackName][i].Collider;
			if (string.IsNullOrEmpty(colliderName)) {
				continue;
			}

			if (m_colliderList.ContainsKey(colliderName)) {
				m_colliderList[colliderName].SetActive(false);
			}
		}

		foreach(KeyValuePair<string, GameObject> it in m_colliderList) {
			if (it.Value.activeSelf) {
				it.Value.SetActive(false);
			}
		}

		// The next Attack always starts at Attack1.
		m_attackCount = 1;

		if (m_trail != null) {
			m_trail.EndTrail();
		}

		ChangeState(m_eState);
	}

	protected IEnumerator State_Skill() {
		// The slot number names the skill; slot 2 plays "Skill2".
		m_attackName = string.Format("Skill{0}", m_skillSlot);

		SetAnimation(m_attackName);

		// A skill can be cast without a target, in which case the hero keeps its facing.
		if (m_targetUnit != null) {
			Vector3 targetAt = m_targetUnit.transform.position;
			targetAt.y = transform.position.y;
			transform.LookAt(targetAt);
		}

		TableSkill.Param skillData = SingletonMono<TableMgr>.Instance.m_tableSkill.Find(m_attackName);
		if (skillData != null) {
			// The cooldown starts at entry, so UpdateAutoSkill and UseSkill see the slot as busy
			// straight away.
			SingletonMono<GuiPlayerSkill>.Instance.PlayCoolTime(m_skillSlot, skillData.CoolTime);
		}

		Dictionary<string, List<TableFsm.Param>> fsmList = SingletonMono<TableMgr>.Instance.m_tableFsm.m_listMap[gameObject.name][m_eState.ToString()];

		TableFsm.Param fsm = fsmList[m_attackName][0];
		float frameTime = fsm.Frame / AppDef.ANI_FRAME_RATE;
		float moveDelayTime = fsm.MoveStartFrame / AppDef.ANI_FRAME_RATE;
		float moveTime = fsm.MoveEndFrame / AppDef.ANI_FRAME_RATE;
		float moveSpeed = fsm.MoveSpeed;
		if (fsm.IsTrail) {
			if (m_trail != null && !m_trail.enabled) {
				m_trail.enabled = true;
			}
			if (m_trail != null) {
				m_trail.StartTrail();
			}
		}

		TableEffect.Param effectData = null;
		if (!string.IsNullOrEmpty(fsm.Effect)) {
			effectData = SingletonMono<TableMgr>.Instance.m_tableEffect.FindEffect(fsm.Effect);
		}

		TableShot.Param shotData = null;
		if (!string.IsNullOrEmpty(fsm.Shot)) {
			shotData = SingletonMono<TableMgr>.Instance.m_tableShot.Find(fsm.Shot);
		}

		bool isPlaySound = false;

		List<int> disableColliderList = new List<int>();
		disableColliderList.Clear();

		while(m_eState == EState.Skill) {
			float dt = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");
			
			UpdateUnit();

			for (int i = 0; i < fsmList[m_attackName].Count; ++ i) {
				if (disableColliderList.Contains(i)) {
					continue;
				}

				string colliderName = fsmList[m_attackName][i].Collider;
				if (string.IsNullOrEmpty(colliderName)) {
					continue;
				}
				
				float colliderStartTime = fsmList[m_attackName][i].ColliderStartFrame / AppDef.ANI_FRAME_RATE;
				float colliderEndTime = fsmList[m_attackName][i].ColliderEndFrame / AppDef.ANI_FRAME_RATE;

				if (m_colliderList.ContainsKey(colliderName)) {
					if (!(m_colliderList[colliderName].activeSelf)) {
						if (m_stateTime < colliderStartTime || m_stateTime > colliderEndTime) {
							continue;
						} 

						m_colliderList[colliderName].SetActive(true);
					} else {
						if (m_stateTime <= colliderEndTime) {
							continue;
						}
						
						m_colliderList[colliderName].SetActive(false);
						disableColliderList.Add(i);
					}
				}
			}

			if (effectData != null) {
				if(m_stateTime > effectData.DelayFrame / AppDef.ANI_FRAME_RATE) {
					// Requires an m_effectList child named after the skill.
					Vector3 startPos = m_effectList[m_attackName].transform.position;

					SingletonMono<EffectMgr>.Instance.Play(effectData, startPos, transform);
					effectData = null;
				}
			}

			if (shotData != null) {
				if (m_stateTime > shotData.DelayFrame / AppDef.ANI_FRAME_RATE) {
					if (m_shotList.ContainsKey(m_attackName)) {
						Vector3 startPos = m_shotList[m_attackName].transform.position;
						// A straight shot receives the hero's position as its second point, while
						// a homing shot receives the target unit.
						if (shotData.Type == Shot.EType.Straight) {
							SingletonMono<ShotMgr>.Instance.Play(shotData, this, startPos, transform.position);
						} else if (shotData.Type == Shot.EType.Homing) {
							SingletonMono<ShotMgr>.Instance.Play(shotData, this, startPos, m_targetUnit);
						}
					}
					
					// Cleared even when no shot child exists, so a shot fires at most once per
					// cast.
					shotData = null;
				}
			}


			if (!isPlaySound) {
				if(m_stateTime > fsm.SoundFrame / AppDef.ANI_FRAME_RATE) {
					isPlaySound = true;
					SingletonMono<SoundMgr>.Instance.Play(fsm.Sound);
					SingletonMono<SoundMgr>.Instance.Play(fsm.Voice);
				}
			}

			if (moveSpeed > 0.0f) {
				if (m_stateTime >= moveDelayTime && m_stateTime <= moveTime) {
					Vector3 pos = this.transform.position + this.transform.forward * (moveSpeed * dt);
					GetComponent<Rigidbody>().MovePosition(pos);
				}
			}

			// A skill has no combo: it ends in a reserved move or in Idle.
			if (!IsAnimPlay() || m_stateTime > frameTime) {
				if (m_isReserveTargetMove) {
					m_isReserveTargetMove = false;
					m_naviMeshAgent.enabled = true;
					if (m_targetUnit != null && m_targetUnit.CurHp > 0) {
						m_naviMeshAgent.SetDestination(m_targetUnit.transform.position);
					} else {
						m_naviMeshAgent.SetDestination(m_targetMovePos);
					}
					m_eState = EState.MoveNavi;
					break;
				} else {
					for (int i = 0; i < fsmList[m_attackName].Count; ++ i) {
						string colliderName = fsmList[m_attackName][i].Collider;
						if (string.IsNullOrEmpty(colliderName)) {
							continue;
						}
						
						if (m_colliderList.ContainsKey(colliderName)) {
							m_colliderList[colliderName].SetActive(false);
						}
					}

					m_stateTime = 0.0f;
				
					m_eState = EState.Idle;
				}
			}

			PostUpdate();

			yield return null;
		}

		//Disable Collider
		for (int i = 0; i < fsmList[m_attackName].Count; ++ i) {
			string colliderName = fsmList[m_attackName][i].Collider;
			if (string.IsNullOrEmpty(colliderName)) {
				continue;
			}

			if (m_colliderList.ContainsKey(colliderName)) {
				m_colliderList[colliderName].SetActive(false);
			}
		}

		foreach(KeyValuePair<string, GameObject> it in m_colliderList) {
			if (it.Value.activeSelf) {
				it.Value.SetActive(false);
			}
		}

		if (m_trail != null) {
			m_trail.EndTrail();
		}

		ChangeState(m_eState);
	}

	protected IEnumerator State_Damage() {
		SetAnimation("Damage");

		while(m_eState == EState.Damage) {
			UpdateUnit();

			// Damage lasts as long as its animation, then returns to Idle.
			if (!IsAnimPlay()) {
				m_eState = EState.Idle;
			}
			
			PostUpdate();

			yield return null;
		}

		ChangeState(m_eState);
	}

	protected IEnumerator State_KnockBack() {
		SetAnimation("Damage");

		// UpdateKnockBack, run every frame below, decides when this state ends.
		m_eShot = EShot.Null;

		while(m_eState == EState.KnockBack) {
			UpdateUnit();

			UpdateKnockBack();

			PostUpdate();

			yield return null;
		}

		ChangeState(m_eState);
	}

	protected IEnumerator State_Death() {
		SetAnimation("Death");

		// Collision goes off so a dead hero is no longer pushed or blocked.
		SetCollision(false);

		while(m_eState == EState.Death) {
			UpdateUnit();

			if (!IsAnimPlay()) {
				m_eState = EState.End;
			}

			PostUpdate();

			yield return null;
		}

		ChangeState(m_eState);
	}

	/// <summary>
	/// The stage is notified, and no ChangeState follows, so the hero stays in End.
	/// </summary>
	protected IEnumerator State_End() {
		StageGame stageGame = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;
		if (stageGame != null) {
			stageGame.OnDeathPlayer();
		}

		yield return null;
	}

	void OnCollisionEnter(Collision collision) {
		// Zeroing velocity on contact keeps physics impulses from sliding the hero.
		this.GetComponent<Rigidbody>().velocity = Vector3.zero;
	}
	void OnCollisionExit(Collision collision) {
		this.GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	void OnTriggerEnter(Collider other) {
		int mask = LayerMask.NameToLayer("World");
		mask |= LayerMask.NameToLayer("Collider");

		if ((other.gameObject.layer & mask) != 0) {
			return;
		}

		// A dead hero ignores hits.
		if (m_eState == EState.Death || m_eState == EState.End) {
			return;
		}

		// The hit comes from a monster among the collider's parents, or from the owner of a shot.
		Monster m = other.transform.GetComponentInParent<Monster>();
		Shot shot = other.transform.GetComponentInParent<Shot>();
		if (m == null) {
			shot = other.transform.GetComponentInParent<Shot>();
			if (shot != null) {
				m = shot.Owner as Monster;
			}
		}

		if (m != null) {
			if (!m.IsPet) {
				string ownerName = m.name;
				string attackName = m.AttackName;
				// A shot's attack name replaces the owner's current attack name.
				if (shot != null) {
					attackName = shot.AttackName;
				}

				if (string.IsNullOrEmpty(attackName)) {
					Log.LogDebug("attackName is null");
					return;
				}

				Unit.EState effectState = Unit.EState.Attack;
				// Names containing "Attack" use the Attack table; all others use the Skill table.
				if (attackName.Contains(Unit.EState.Attack.ToString())) {
					effectState = Unit.EState.Attack;
				} else {
					effectState = Unit.EState.Skill;
				}

				// Hits from a monster or state missing from the FSM table are ignored.
				if (!(SingletonMono<TableMgr>.Instance.m_tableFsm.m_listMap.ContainsKey(ownerName) &&
				      SingletonMono<TableMgr>.Instance.m_tableFsm.m_listMap[ownerName].ContainsKey(effectState.ToString()))) {
					return;
				}
				Dictionary<string, List<TableFsm.Param>> fsmList = SingletonMono<TableMgr>.Instance.m_tableFsm.m_listMap[ownerName][effectState.ToString()];

				TableFsm.Param fsm = fsmList[attackName][0];

				if (m_guiHp == null) {
					m_guiHp = SingletonMono<HpMgr>.Instance.Play(this);
				}

				//Effect
				TableEffect.Param hitEffect = SingletonMono<TableMgr>.Instance.m_tableEffect.FindEffect(fsm.HitEffect);
				if (hitEffect != null) {
					Vector3 effPos = m_collider.transform.position;
					SingletonMono<EffectMgr>.Instance.Play(hitEffect, effPos, m_collider.transform);
				}

				if (fsm.ShakeAmount > 0.0f) {
					SingletonMono<CameraMgr>.Instance.ShakePlay(fsm.ShakeDelayTime, fsm.ShakeLifeTime, fsm.ShakeAmount);
				}

				//Sound
				SingletonMono<SoundMgr>.Instance.Play(fsm.HitSound);

				// The evade chance is a percentage; a successful roll shows a miss and deals no
				// damage.
				int evade = Func.GetPlayerEvade(m_heroData);
				if (Func.IsPercentRate(evade)) {
					SingletonMono<DamageMissMgr>.Instance.Play (this);
					return;
				}

				bool isCri = false;
				int cri = Func.GetMonsterCriRate(m.MonsterData);
				if (Func.IsPercentRate(cri)) {
					isCri = true;
				}

				int atk = Func.GetMonsterAtk(m.MonsterData);
				int def = Func.GetPlayerDef(m_heroData) + Func.GetItemDef();

				// Damage is atk times DamageRate minus defence, clamped at 0, doubled on a
				// critical, then randomised within 80 to 120 percent and floored. For example, atk
				// 100, rate 1.5 and def 30 give 120, or 240 on a critical, which is then rolled
				// between 192 and 288.
				float finDamage = atk * fsm.DamageRate;
				finDamage -= def;
				if (finDamage < 0.0f) {
					finDamage = 0.0f;
				}

				if (isCri) {
					finDamage *= 2.0f;
				}

				int dmg = Mathf.FloorToInt(UnityEngine.Random.Range(finDamage * 0.8f, finDamage * 1.2f));
				SingletonMono<DamageNumberMgr>.Instance.Play(this, dmg, isCri);
				if (isCri) {
					SingletonMono<DamageCriticalMgr>.Instance.Play (this);
				}

				m_curHp -= dmg;
				// The HP is saved to user data so State_Init restores it on the next spawn.
				Singleton<UserDataMgr>.Instance.m_db.heroHp = m_curHp;

				// Damage interrupts only Idle, so moves, attacks and skills keep running while
				// hit; a missed hit returned above without it.
				if (m_curHp > 0) {
					if (m_eState == EState.Idle) {
						m_eState = EState.Damage;
					}
				} else {
					// Reaching zero HP forces Death from any state.
					m_eState = EState.Death;
				}
			}
		}
	}

	/// <summary>
	/// Ignored when dead or when the slot is on cooldown. Setting Skill makes the current state
	/// loop exit and ChangeState start State_Skill.
	/// </summary>
	public void UseSkill(int skillSlot) {
		if (m_eState == EState.Death || m_eState == EState.End) {
			return;
		}

		if (SingletonMono<GuiPlayerSkill>.Instance.IsCoolTime(skillSlot)) {
			return;
		}

		m_eState = EState.Skill;
		m_skillSlot = skillSlot;
	}

	/// <summary>
	/// Only the first weapon with equip above 0 is used; the loop stops there even if the table has
	/// no entry for it.
	/// </summary>
	public void RefreshWeapon() {
		for (int i = 0; i < Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Count; ++ i) {
			WeaponData weaponData = Singleton<UserDataMgr>.Instance.m_db.weaponDataList[i];
			if(weaponData.equip > 0) {
				TableWeapon.Param tableData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find(weaponData.index);
				if(tableData != null) {
					ChangeWeapon (tableData.Prefab);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Without a hand bone nothing changes. Otherwise the old trail is dropped, the hand's children
	/// are destroyed, and the new model is attached with identity local transform.
	/// </summary>
	public void ChangeWeapon(string prefab) {
		Transform tr = m_weaponR;
		if (tr == null) {
			return;
		}

		if (m_trail != null) {
			m_trail.EndTrail ();
			m_trail = null;
		}

		// Destroy is deferred until the end of the frame, so childCount stays stable while this
		// loop runs.
		for (int i = 0; i < tr.childCount; ++ i) {
			Transform t = tr.GetChild(i);
			Destroy(t.gameObject);
		}

		GameObject prefabObj = SingletonMono<AssetBundleMgr>.Instance.Load(prefab, typeof(GameObject)) as GameObject;
		if (prefabObj == null) {
			return;
		}

		GameObject go = Instantiate(prefabObj);
		if (go == null) {
			return;
		}

		go.transform.parent = tr;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		// The trail comes from the new weapon and stays disabled until an attack with IsTrail
		// enables it. If the weapon has none, the attack states skip the trail.
		m_trail = go.GetComponentInChildren<Trail>();
		if (m_trail != null) {
			m_trail.enabled = false;

			m_trail.ClearTrail ();
		}
	}

	private void OnDrawGizmos() {
	}

	private void OnDrawGizmosSelected() {
	}
}

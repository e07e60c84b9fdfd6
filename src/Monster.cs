/*
 * Runs both hostile monsters and companion pets, told apart only by whether pet table data has
 * been set. Awake caches the model's animation, hit colliders, effect anchors and materials. Spawn
 * sets up the nav agent and calls InitState. From then on each State_* coroutine loops while
 * m_eState keeps its value, calling UpdateUnit and PostUpdate every frame, and then passes the new
 * state to ChangeState. UpdateUnit picks a target and moves between chasing and attacking.
 * OnTriggerEnter turns the attacker's FSM row into damage, critical hits and knockback. Death
 * counts kills for missions, and End drops loot and destroys the unit.
 */

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using JsonFx.Json;


public class Monster : Unit {

	#region 멤버변수
	private Vector3 m_postPos;
	private Vector3 m_movePos = Vector3.zero;
	private Vector3 m_velocity = Vector3.zero;
	private Vector3 m_rigidVelocity = Vector3.zero;
	/// <summary>
	/// Disabled in Awake and enabled only by Spawn and while chasing in MoveNavi. Its speed is
	/// always the table move speed multiplied by the game time scale.
	/// </summary>
	private NavMeshAgent m_naviMeshAgent;
	private Vector3 m_naviTargetPos = Vector3.zero;
	/// <summary>
	/// For a monster this is the player; for a pet it is whatever UnitManager.FindTargetMonster
	/// returns. It is cleared once the target reaches Death or End.
	/// </summary>
	private Unit m_targetUnit;
	/// <summary>
	/// Hit volumes found under the "Collider" child, keyed by object name. FSM rows refer to them
	/// by that name, and all of them start inactive.
	/// </summary>
	private Dictionary<string, GameObject> m_colliderList = new Dictionary<string, GameObject>();
	/// <summary>
	/// Anchors found under the "Effect" child, keyed by name. An entry named after the attack, such
	/// as "Attack2", is where that attack's projectile starts.
	/// </summary>
	private Dictionary<string, GameObject> m_effectList = new Dictionary<string, GameObject>();

	[SerializeField]
	private float m_attackRange = 1.0f;

	[SerializeField]
	private Color m_attackRangeColor = Color.white;

	[SerializeField]
	private Trail m_trail;


	/// <summary>
	/// Set for hostile monsters. m_petData and m_userPetData are set for pets instead and supply
	/// stats through Func.
	/// </summary>
	private TableMonster.Param m_monsterData;
	private TablePet.Param m_petData;
	private PetData m_userPetData;
	#endregion

	#region 함수
	/// <summary>
	/// True exactly when PetData is non-null. This one flag switches targeting, stats, hit handling
	/// and the death rewards.
	/// </summary>
	public bool IsPet {
		get {
			if (m_petData == null) {
				return false;
			} else {
				return true;
			}
		}
	}

	public TableMonster.Param MonsterData {
		set { m_monsterData = value; }
		get { return m_monsterData; }
	}

	public TablePet.Param PetData {
		set { m_petData = value; }
		get { return m_petData; }
	}

	public PetData UserPetData {
		set { m_userPetData = value; }
		get { return m_userPetData; }
	}
	#endregion

	public override void Init()
	{
		base.Init();
	}

	private void Awake()
	{
		// The Rigidbody is made non-kinematic here and collision is switched off until State_Init
		// turns it back on.
		if(GetComponent<Rigidbody>() != null) {
			GetComponent<Rigidbody>().isKinematic = false;
			SetCollision(false);
		}

		m_naviMeshAgent = GetComponent<NavMeshAgent>();
		if(m_naviMeshAgent != null) {
			m_naviMeshAgent.enabled = false;
			m_naviMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
		}

		if(transform.Find("Model") != null) {
			m_ani = transform.Find("Model").GetComponent<Animation>();
		}
		if(transform.Find("Model") != null) {
			m_animator = transform.Find("Model").GetComponent<Animator>();
		}
		if(m_ani != null) {
			m_ani.cullingType = AnimationCullingType.AlwaysAnimate;
		}


		// The Model, MoveCollider, Collider and Effect children must exist. If one is missing,
		// Find returns null and the access on this line or the loops below throws.
		m_collider = transform.Find("MoveCollider").GetComponent<Collider>();
		if(m_collider != null) {
			m_collider.gameObject.layer = LayerMask.NameToLayer("Collider");
		}

		m_colliderList.Clear();
		Transform colliderTransform = transform.Find("Collider");
		foreach(Transform it in colliderTransform) {
			// Dictionary.Add throws on a duplicate key, so hit colliders need unique names; the
			// same holds for effect anchors.
			m_colliderList.Add(it.name, it.gameObject);
			it.gameObject.SetActive(false);
		}

		m_effectList.Clear();
		Transform effectTransform = transform.Find("Effect");
		foreach(Transform it in effectTransform) {
			it.gameObject.SetActive(false);
			m_effectList.Add(it.name, it.gameObject);
		}

		m_materialList.Clear();
		Transform modelTransform = transform.Find("Model");
		foreach(Transform it in modelTransform) {
			if(it.GetComponent<SkinnedMeshRenderer>() != null) {
				// Reading .material gives this renderer its own material instance, so the hit
				// flash only changes this unit.
				Material material = it.GetComponent<SkinnedMeshRenderer>().material;
				m_materialList.Add(material);

				// Only the values from the last rim-light material are kept, because each match
				// overwrites them.
				if(material.shader.name.Equals(m_rimLightName)) {
					m_originRimPower = material.GetFloat(m_rimPowerName);
					m_originRimIntensity = material.GetFloat(m_rimIntensityName);
				}
			}
		}

		if(m_trail != null) {
			m_trail.enabled = false;
		}
	}

	private void OnDestroy()
	{
		// Stops the HP bar and the team GUI that were created for this unit.
		if(m_guiHp != null) {
			m_guiHp.Stop();
			m_guiHp = null;
		}

		if(m_guiTeam != null) {
			m_guiTeam.Stop();
			m_guiTeam = null;
		}
	}

	/// <summary>
	/// Recomputes agent speed as base speed times scale. For example, a MoveSpeed of 3 at scale 0.5
	/// gives 1.5. Pets take their base speed from Func.GetPetMoveSpeed.
	/// </summary>
	public override void TimeScale(float timeScale)
	{
		base.TimeScale(timeScale);

		if(IsPet == true) {
			if(m_naviMeshAgent != null) {
				m_naviMeshAgent.speed = Func.GetPetMoveSpeed(m_petData) * timeScale;
			}
		} else {
			if(m_naviMeshAgent != null) {
				m_naviMeshAgent.speed = m_monsterData.MoveSpeed * timeScale;
			}
		}
	}

	/// <summary>
	/// Left empty because the state coroutines do all per-frame work through UpdateUnit.
	/// </summary>
	private void Update()
	{
	}

	/// <summary>
	/// Targeting and the chase/attack decision run only in Idle, MoveNavi, Attack and Skill.
	/// Knockback is checked in every state that calls this.
	/// </summary>
	protected override void UpdateUnit()
	{
		base.UpdateUnit();

		if(m_eState == EState.Idle || m_eState == EState.MoveNavi || m_eState == EState.Attack || m_eState == EState.Skill) {
			if(m_targetUnit != null) {
				if(m_targetUnit.State == EState.Death || m_targetUnit.State == EState.End) {
					m_targetUnit = null;
				}
			}

			// A new target is looked for only from Idle, so a unit that loses its target
			// mid-attack finishes the attack first.
			if(m_eState == EState.Idle && m_targetUnit == null) {
				if(IsPet == true) {
					m_targetUnit = SingletonMono<UnitManager>.Instance.FindTargetMonster();
				} else {
					Player player = SingletonMono<UnitManager>.Instance.Player;
					if(player != null && player.State != EState.Death && player.State != EState.End) {
						m_targetUnit = player;
					}
				}
			}

			if(m_eState == EState.Idle || m_eState == EState.MoveNavi || m_eState == EState.Attack) {
				if(m_eState == EState.MoveNavi && m_targetUnit == null) {
					m_eState = EState.Idle;
				}

				// With m_attackRange 1.0, a distance of 3 sends Idle or MoveNavi into MoveNavi. A
				// distance of 0.8 switches to Attack once the cooldown is 0 or less. A unit
				// already in Attack does not start chasing again.
				if(m_targetUnit != null && m_targetUnit.CurHp > 0) {
					float distance = Vector3.Distance(transform.position, m_targetUnit.transform.position);

					if(distance > m_attackRange) {
						if(m_eState == EState.Idle || m_eState == EState.MoveNavi) {
							// The destination is set again every frame during the chase, so the
							// agent follows a moving target.
							m_naviMeshAgent.enabled = true;
							m_naviMeshAgent.SetDestination(m_targetUnit.transform.position);
							m_eState = EState.MoveNavi;
						}
					} else {
						// State_Attack sets m_attackCoolTime to 0.5 when it finishes. Until that
						// value is at 0 or below, the unit waits in range without attacking.
						if(m_attackCoolTime <= 0.0f) {
							m_eState = EState.Attack;
						}
					}
				}
			}
		}

		// A knockback during Attack or Skill is applied in place without stopping the attack. In
		// any other state it switches to KnockBack, which clears m_eShot.
		if(m_eShot == EShot.KnockBack) {
			if(m_eState == EState.Attack || m_eState == EState.Skill) {
				UpdateKnockBack();
			} else {
				m_eState = EState.KnockBack;
			}
		}
	}

	protected override void PostUpdate()
	{
		base.PostUpdate();
	}
	/// <summary>
	/// The agent is enabled here and given the table speed times the "Game" time scale. InitState
	/// then starts the state flow.
	/// </summary>
	public override void Spawn(Vector3 pos, Quaternion rot)
	{
		base.Spawn(pos, rot);


		m_naviMeshAgent.enabled = true;

		if (m_trail != null)
		{
			m_trail.enabled = false;
		}

		float timeScale = Singleton<TimeMgr>.Instance.GetTimeScale("Game");

		if(IsPet == true) {
			if(m_petData != null) {
				m_naviMeshAgent.speed = Func.GetPetMoveSpeed(m_petData) * timeScale;
			}
		} else {
			if(m_monsterData != null) {
				m_naviMeshAgent.speed = m_monsterData.MoveSpeed * timeScale;
			}
		}

		InitState();
	}

	/// <summary>
	/// Waits one frame, turns off the agent, turns on the trail and sets HP to full from the table.
	/// It then turns on collision and goes to Idle.
	/// </summary>
	protected IEnumerator State_Init()
	{
		yield return null;

		m_naviMeshAgent.enabled = false;


		if(m_trail != null)
		{
			m_trail.enabled = true;
			m_trail.ClearTrail();
		}

		if(IsPet == true) {
			m_hp = Func.GetPetHp(m_userPetData, m_petData);
		} else {
			m_hp = Func.GetMonsterHp(m_monsterData);
		}
		m_curHp = m_hp;

		// The null check means a pet that is spawned again keeps its existing team GUI instead of
		// getting a second one.
		if(IsPet == true && m_guiTeam == null) {
			m_guiTeam = Singleton<GuiMgr>.Instance.CreateTeam(this);
		}

		SetCollision(true);

		m_eState = EState.Idle;
		ChangeState(m_eState);
	}

	protected IEnumerator State_Idle()
	{
		SetAnimation("Idle");

		// 몬스터 타임 스케일
		float timeScale = Singleton<TimeMgr>.Instance.GetTimeScale("Game");
		// Reapplied each time Idle is entered, so agent speed follows any change to the "Game"
		// time scale.
		TimeScale(timeScale);

		while(m_eState == EState.Idle) {
			UpdateUnit();
			PostUpdate();

			yield return null;
		}

		ChangeState(m_eState);
	}

	protected IEnumerator State_MoveNavi()
	{
		SetAnimation("Run");

		// Physical collision stays off for the whole chase and is switched back on when it ends.
		SetCollision(false);

		while(m_eState == EState.MoveNavi) {
			UpdateUnit();

			if(m_naviMeshAgent.destination == transform.position) {
				m_eState = EState.Idle;
			}

			PostUpdate();
			yield return null;
		}

		SetCollision(true);

		// The agent is off outside the chase, so the forward lunge during attacks moves through
		// Rigidbody.MovePosition.
		m_naviMeshAgent.enabled = false;
		ChangeState(m_eState);
	}

	protected IEnumerator State_Attack()
	{
		// The FSM table is keyed by the GameObject name and then the state name, so the object
		// name must match a table entry.
		Dictionary<string, List<TableFsm.Param>> fsmList = SingletonMono<TableMgr>.Instance.m_tableFsm.m_listMap[gameObject.name][m_eState.ToString()];

		// The integer Random.Range excludes its maximum. With 3 attack groups this picks 1 to 3,
		// giving names from "Attack1" to "Attack3", and each group must use that name.
		m_attackCount = UnityEngine.Random.Range(1, fsmList.Count + 1);
		m_attackName = string.Format("Attack{0}", m_attackCount);
		// If no numbered clip exists, the plain "Attack" clip plays, but the FSM rows are still
		// read by the numbered name.
		if(m_ani != null && m_ani[m_attackName] != null) {
			SetAnimation(m_attackName);
		} else {
			SetAnimation("Attack");
		}

		// The first row supplies timing, lunge, effect, shot and sound. Every row can add a hit
		// collider window.
		TableFsm.Param fsm = fsmList[m_attackName][0];

		// Trail 활성
		if(m_trail != null)
		{
			m_trail.StartTrail();
		}

		Vector3 unitPos = transform.position;
		// Before the attack the unit is snapped to the ground and turned toward the target on the
		// horizontal plane only.
		GetGroundPos(ref unitPos);
		transform.position = unitPos;

		Vector3 targetAt = m_targetUnit.transform.position;
		targetAt.y = transform.position.y;
		transform.LookAt(targetAt);

		// Frame numbers become seconds by dividing by the animation frame rate. At 30 frames per
		// second, frame 6 is 0.2 s.
		float moveDelayTime = fsm.MoveStartFrame / AppDef.ANI_FRAME_RATE;
		float moveTime = fsm.MoveEndFrame / AppDef.ANI_FRAME_RATE;
		float moveSpeed = fsm.MoveSpeed;

		float frameTime = fsm.Frame / AppDef.ANI_FRAME_RATE;

		TableEffect.Param effectData = null;
		if(!string.IsNullOrEmpty(fsm.Effect)) {
			effectData = SingletonMono<TableMgr>.Instance.m_tableEffect.FindEffect(fsm.Effect);
		}

		TableShot.Param shotData = null;
		if(!string.IsNullOrEmpty(fsm.Shot)) {
			shotData = SingletonMono<TableMgr>.Instance.m_tableShot.Find(fsm.Shot);
		}

		bool isPlaySound = false;

		// Holds the indices of rows whose collider window has ended, so the same collider is not
		// switched on again during this attack.
		List<int> disableCollider = new List<int>();
		disableCollider.Clear();

		while(m_eState == EState.Attack) {
			float dt = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");

			UpdateUnit();

			for(int ii = 0; ii < fsmList[m_attackName].Count; ++ii) {
				if(disableCollider.Contains(ii)) {
					continue;
				}

				string colliderName = fsmList[m_attackName][ii].Collider;
				if(string.IsNullOrEmpty(colliderName)) {
					continue;
				}

				float colliderStartTime = fsmList[m_attackName][ii].ColliderStartFrame / AppDef.ANI_FRAME_RATE;
				float colliderEndTime = fsmList[m_attackName][ii].ColliderEndFrame / AppDef.ANI_FRAME_RATE;

				// A collider turns on once m_stateTime is inside its [start, end] window. On the
				// first frame after the end it turns off and its row index is stored.
				if(m_colliderList[colliderName].activeSelf == false) {
					if(m_stateTime < colliderStartTime || m_stateTime > colliderEndTime) {
						continue;
					}
					m_colliderList[colliderName].SetActive(true);
				} else {
					if(m_stateTime <= colliderEndTime) {
						continue;
					}
					disableCollider.Add(ii);
					m_colliderList[colliderName].SetActive(false);
				}
			}

			// The effect plays once, after its delay, because effectData is then set to null.
			if(effectData != null && m_stateTime > (effectData.DelayFrame / AppDef.ANI_FRAME_RATE)) {
				SingletonMono<EffectMgr>.Instance.Play(effectData, transform.position, transform);
				effectData = null;
			}

			// Fires at most once. It needs an effect anchor named after the attack. Direct shots
			// get this unit's position, and Homing shots fire only at a live target. shotData is
			// cleared even when nothing fired, so there is no retry.
			if(shotData != null && m_stateTime > (shotData.DelayFrame / AppDef.ANI_FRAME_RATE)) {
				if(m_effectList.ContainsKey(m_attackName)) {
					Vector3 startPos = m_effectList[m_attackName].transform.position;

					if(shotData.Type == Shot.EType.Direct) {
						SingletonMono<ShotMgr>.Instance.Play(shotData, this, startPos, transform.position);
					} else if(shotData.Type == Shot.EType.Homing) {
						if(m_targetUnit != null && m_targetUnit.State != EState.Death && m_targetUnit.State != EState.End) {
							SingletonMono<ShotMgr>.Instance.Play(shotData, this, startPos, m_targetUnit);
						}
					}
				}

				shotData = null;
			}

			// Sound and voice play together, once, after SoundFrame.
			if(!isPlaySound && m_stateTime > (fsm.SoundFrame / AppDef.ANI_FRAME_RATE)) {
				isPlaySound = true;
				SingletonMono<SoundMgr>.Instance.Play(fsm.Sound);
				SingletonMono<SoundMgr>.Instance.Play(fsm.Voice);
			}

			// The lunge covers moveSpeed × dt per frame between the move frames. For example,
			// speed 4 over 0.5 s moves about 2 units forward.
			if(moveSpeed > 0.0f && m_stateTime >= moveDelayTime && m_stateTime <= moveTime) {
				Vector3 pos = transform.position + transform.forward * moveSpeed * dt;

				GetComponent<Rigidbody>().MovePosition(pos);
			}

			// A hostile monster points at the player again every frame of the attack.
			if(IsPet == false && SingletonMono<UnitManager>.Instance.Player != null) {
				m_targetUnit = SingletonMono<UnitManager>.Instance.Player;
			}

			// The attack ends when the clip stops or when Frame is passed, whichever happens
			// first. Every listed collider is then turned off.
			if(IsAnimPlay() == false || m_stateTime > frameTime) {
				m_eState = EState.Idle;

				for(int ii = 0; ii < fsmList[m_attackName].Count; ++ii) {
					string colliderName = fsmList[m_attackName][ii].Collider;
					if(string.IsNullOrEmpty(colliderName)) {
						continue;
					}

					m_colliderList[colliderName].SetActive(false);
				}

				disableCollider.Clear();
			}

			PostUpdate();

			yield return null;
		}

		// Runs again after the loop because the state can also be left from outside, for example
		// through Damage, KnockBack or Death, with colliders still on.
		for(int ii = 0; ii < fsmList[m_attackName].Count; ++ii) {
			string colliderName = fsmList[m_attackName][ii].Collider;
			if(string.IsNullOrEmpty(colliderName)) {
				continue;
			}

			m_colliderList[colliderName].SetActive(false);
		}

		foreach(var it in m_colliderList) {
			if(it.Value.activeSelf == true) {
				it.Value.SetActive(false);
			}
		}

		// Every attack ends with the combo index reset and a 0.5 s cooldown before UpdateUnit may
		// choose Attack again.
		m_attackCount = 1;
		m_attackCoolTime = 0.5f;

		// Trail 비활성
		if(m_trail != null)
		{
			m_trail.EndTrail();
		}


		ChangeState(m_eState);
	}

	/// <summary>
	/// The damage reaction lasts as long as the "Damage" clip and then returns to Idle.
	/// </summary>
	protected IEnumerator State_Damage()
	{
		SetAnimation("Damage");

		while(m_eState == EState.Damage) {
			UpdateUnit();

			if(IsAnimPlay() == false) {
				m_eState = EState.Idle;
			}

			PostUpdate();
			yield return null;
		}

		ChangeState(m_eState);
	}

	/// <summary>
	/// Clears m_eShot on entry so UpdateUnit does not send the unit into KnockBack again. The unit
	/// stays in this state until UpdateKnockBack changes it.
	/// </summary>
	protected IEnumerator State_KnockBack()
	{
		SetAnimation("Damage");

		m_eShot = EShot.Null;

		while(m_eState == EState.KnockBack) {
			UpdateUnit();

			UpdateKnockBack();

			PostUpdate();
			yield return null;
		}

		ChangeState(m_eState);
	}

	protected IEnumerator State_Death()
	{
		SetAnimation("Death");

		SetCollision(false);

		// Only hostile monsters add to the dungeon kill count, refresh the floor display and add
		// mission progress.
		if(IsPet == false) {
			Singleton<UserDataMgr>.Instance.GetDungeonData().killMonster += 1;

			SingletonUi<GuiMenu>.Instance.RefreshFloor();

			// 미션
			Singleton<UserDataMgr>.Instance.AddMission(2);
		}

		while(m_eState == EState.Death) {
			// Ends when either animation check says the death clip is no longer playing.
			if(IsAnimPlay() == false || (m_ani != null && m_ani.IsPlaying("Death") == false)) {
				m_eState = EState.End;
			}

			PostUpdate();
			yield return null;
		}

		ChangeState(m_eState);
	}

	protected IEnumerator State_End()
	{
		// A pet stops here, with no death effect, no drops and no DestroyMonster call.
		if(IsPet == true) {
			yield break;
		}

		TableEffect.Param effectData = null;
		effectData = SingletonMono<TableMgr>.Instance.m_tableEffect.FindEffect("Death");
		if(effectData != null) {
			SingletonMono<EffectMgr>.Instance.Play(effectData, transform.position, transform);
		}

		// The integer range gives 1 to 4 gold pickups. One DropRate roll decides whether all of
		// them drop.
		int itemCount = UnityEngine.Random.Range(1, 5);

		TableItem.Param itemData = SingletonMono<TableMgr>.Instance.m_tableItem.Find("GoldDrop");
		if(itemData != null) {
			if(Func.IsPercentRate(itemData.DropRate) == true) {
				for(int ii = 0; ii < itemCount; ++ii) {
					Vector3 pos = Collider.transform.position;
					// Each pickup is scattered up to 1.5 units on x and z, and 0 to 1.5 units
					// upward, from the Collider position.
					pos.x += Random.Range(-1.5f, 1.5f);
					pos.y += Random.Range(0.0f, 1.5f);
					pos.z += Random.Range(-1.5f, 1.5f);

					SingletonMono<ItemMgr>.Instance.Play(itemData, pos);
				}
			}
		}

		itemData = SingletonMono<TableMgr>.Instance.m_tableItem.Find("BlueDrop");
		if(itemData != null) {
			if(Func.IsPercentRate(itemData.DropRate) == true) {
				for(int ii = 0; ii < 1; ++ii) {
					Vector3 pos = Collider.transform.position;
					pos.x += Random.Range(-1.5f, 1.5f);
					pos.y += Random.Range(0.0f, 1.5f);
					pos.z += Random.Range(-1.5f, 1.5f);

					SingletonMono<ItemMgr>.Instance.Play(itemData, pos);
				}
			}
		}

		// The monster is destroyed only after its drops have been spawned.
		SingletonMono<UnitManager>.Instance.DestroyMonster(this);
		yield return null;
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Velocity is zeroed when contact starts and when it ends, so collisions do not leave the
		// unit sliding.
		GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	private void OnCollisionExit(Collision collision)
	{
		GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	/// <summary>
	/// Handles being hit. It works out who attacked, directly or through a Shot's Owner, then rolls
	/// evasion, computes damage and updates state, GUI, effects and knockback.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		int layer = LayerMask.NameToLayer("World");
		layer |= LayerMask.NameToLayer("Collider");
		if((other.gameObject.layer & layer) != 0) {
			return;
		}

		if(m_eState == EState.Death || m_eState == EState.End) {
			return;
		}

		if(m_curHp <= 0) {
			return;
		}

		// Pets return here, so this handler only ever damages hostile monsters.
		if(IsPet == true) {
			return;
		}

		// A player attacker is found either as a parent of the collider or as the owner of a
		// parent Shot.
		Player player = other.transform.GetComponentInParent<Player>();
		Shot shot = other.transform.GetComponentInParent<Shot>();
		if(player == null) {
			shot = other.transform.GetComponentInParent<Shot>();
			if(shot != null) {
				player = shot.Owner as Player;
			}
		}

		if(player != null && IsPet == true) {
			return;
		}





		// Without a player, the attacker may be a pet. A non-pet monster is not treated as a pet.
		Monster pet = null;
		if(player == null) {
			pet = other.transform.GetComponentInParent<Monster>();
			if(pet == null) {
				shot = other.transform.GetComponentInParent<Shot>();
				if(shot != null) {
					pet = shot.Owner as Monster;
				}
			}
		}
		if(pet != null && pet.IsPet == false) {
			pet = null;
		}





		Monster monster = null;
		if(player == null) {
			monster = other.transform.GetComponentInParent<Monster>();
			if(monster == null) {
				shot = other.transform.GetComponentInParent<Shot>();
				if(shot != null) {
					monster = shot.Owner as Monster;
				}
			}
		}
		if(monster != null && monster.IsPet == true) {
			monster = null;
		}
		// Hits from other hostile monsters are ignored by hostile monsters.
		if(monster != null && IsPet == false) {
			return;
		}


		if(player != null || pet != null || monster != null) {
			string ownerName = string.Empty;
			string attackName = string.Empty;
			if(player != null) {
				ownerName = player.name;
				attackName = player.AttackName;
			} else if(pet != null) {
				ownerName = pet.name;
				attackName = pet.AttackName;
			} else if(monster != null) {
				ownerName = monster.name;
				attackName = monster.AttackName;
			}

			// A projectile's own attack name takes priority over the owner's current attack name.
			if(shot != null) {
				attackName = shot.AttackName;
			}

			if(string.IsNullOrEmpty(attackName)) {
				Log.LogDebug("attackName is null");
				return;
			}

			EState state = EState.Attack;
			// Names containing "Attack" are read from the Attack FSM group; all other names are
			// read from Skill.
			if(attackName.Contains(EState.Attack.ToString()) == true) {
				state = EState.Attack;
			} else {
				state = EState.Skill;
			}

			if(SingletonMono<TableMgr>.Instance.m_tableFsm.m_listMap.ContainsKey(ownerName) == false ||
				SingletonMono<TableMgr>.Instance.m_tableFsm.m_listMap[ownerName].ContainsKey(state.ToString()) == false) {
				return;
			}

			Dictionary<string, List<TableFsm.Param>> fsmList = SingletonMono<TableMgr>.Instance.m_tableFsm.m_listMap[ownerName][state.ToString()];
			// Only the attack's first row supplies damage rate and hit feedback. The knockback
			// check below reads every row.
			TableFsm.Param fsm = fsmList[attackName][0];

			int evadeRate = 0;
			if(IsPet == true) {
				evadeRate = Func.GetPetEvadeRate(m_userPetData, m_petData);
			} else {
				evadeRate = Func.GetMonsterEvadeRate(m_monsterData);
			}
			// Evasion is rolled before anything else. A miss shows the miss display and causes no
			// damage.
			if(Func.IsPercentRate(evadeRate) == true) {
				SingletonMono<DamageMissMgr>.Instance.Play(this);
				return;
			}

			bool isCri = false;
			int criRate = 0;
			if(player != null) {
				criRate = Func.GetPlayerCriRate(player.HeroData);
			} else if(pet != null) {
				criRate = Func.GetPetCriRate(pet.UserPetData, pet.PetData);
			}
			if(Func.IsPercentRate(criRate) == true) {
				isCri = true;
			}

			// For example, power 100 with DamageRate 1.5 gives 150. Defence 30 lowers that to 120.
			// A crit doubles it to 240. The random factor then gives a floor of 192 to 288, and
			// crit power is added on top.
			int power = 0;
			int defenderDef = 0;
			// 공격자 공격력 셋팅
			if(player != null) {
				power = Func.GetPlayerAtk(player.HeroData) + Func.GetItemAtk() + Func.GetWeaponAtk();
				if(state == EState.Skill) {
					power += Func.GetPlayerSkillPower(player.HeroData, attackName);
				}
			} else if(pet != null) {
				power = Func.GetPetAtk(pet.UserPetData, pet.PetData) + Func.GetWeaponPetAtk();
			} else if(monster != null) {
				power = Func.GetMonsterAtk(monster.MonsterData);

				// 플레이어 방어력
				if(IsPet == true) {
					defenderDef = Func.GetPetDef(m_userPetData, m_petData);
				}
			}
			// 피격자 방어력
			if(IsPet == false && m_monsterData != null) {
				// A hostile monster's defence always comes from its table Def.
				defenderDef = m_monsterData.Def;
			}

			// 스킬 공격력 + 방어력 계산
			float attackPower = power * fsm.DamageRate;
			if(defenderDef > 0) {
				attackPower -= defenderDef;
			}
			if(attackPower < 0.0f) {
				attackPower = 0.0f;
			}
			if(isCri == true) {
				attackPower *= 2;
			}

			int damage = Mathf.FloorToInt(UnityEngine.Random.Range(attackPower * 0.8f, attackPower * 1.2f));

			// 크리 데미지 추가
			if(isCri == true) {
				if(player != null) {
					damage += Mathf.FloorToInt(Func.GetPlayerCriPower(player.HeroData));
				} else if(pet != null) {
					damage += Mathf.FloorToInt(Func.GetPetCriPower(pet.PetData));
				}
			}

			SingletonMono<DamageNumberMgr>.Instance.Play(this, damage, isCri);
			if(isCri == true) {
				SingletonMono<DamageCriticalMgr>.Instance.Play(this);
			}

			// 데미지
			m_curHp -= damage;
			// A surviving unit only switches to Damage when it was Idle, so an attack in progress
			// keeps playing while HP drops. Any HP at or below zero means Death.
			if(m_curHp > 0) {
				if(m_eState == EState.Idle) {
					m_eState = EState.Damage;
				}
			} else {
				m_eState = EState.Death;
			}

			// HP 컨트롤
			// 보스 레이드인 경우 데미지 체크
			if(SingletonMono<StageMgr>.Instance.StageMode == EStageMode.Boss) {
				StageGame stage = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;
				if(stage != null) {
					stage.OnDamageBoss(damage);
				}
			}

			// The HP bar is created on the first hit and stopped in OnDestroy.
			if(m_guiHp == null) {
				m_guiHp = SingletonMono<HpMgr>.Instance.Play(this);
			}

			// 총알 타격은 EffectMgr에서 한다
			if(shot == null) {
				// 히트 이펙트
				TableEffect.Param effectData = SingletonMono<TableMgr>.Instance.m_tableEffect.FindEffect(fsm.HitEffect);
				if(effectData != null) {
					Vector3 pos = m_collider.transform.position;
					SingletonMono<EffectMgr>.Instance.Play(effectData, pos, m_collider.transform);
				}

				// 카메라 흔들림
				if(fsm.ShakeAmount > 0.0f) {
					SingletonMono<CameraMgr>.Instance.ShakePlay(fsm.ShakeDelayTime, fsm.ShakeLifeTime, fsm.ShakeAmount);
				}

				SingletonMono<SoundMgr>.Instance.Play(fsm.HitSound);
			}




			// RimLight 활성
			m_enableFlash = true;
			m_flashLifeTime = 0.3f;

			for(int ii = 0; ii < m_materialList.Count; ++ii) {
				if(m_materialList[ii].shader.name.Equals(m_rimLightName)) {
					m_materialList[ii].SetFloat(m_rimPowerName, m_flashRimPower);
					m_materialList[ii].SetFloat(m_rimIntensityName, m_flashRimIntensity);
				}
			}

			// 넉백
			if(m_eState != EState.Skill) {
				// Every row with a positive knockback speed overwrites the settings, so the last
				// such row is used. The direction points away from the attacker, kept flat and
				// normalized.
				for(int ii = 0; ii < fsmList[attackName].Count; ++ii) {
					TableFsm.Param data = fsmList[attackName][ii];
					if(data.KnockBackSpeed <= 0.0f) {
						continue;
					}

					m_eShot = Unit.EShot.KnockBack;
					if(player != null ) {
						m_knockBackDir = transform.position - player.transform.position;
					} else if(pet != null) {
						m_knockBackDir = transform.position - pet.transform.position;
					} else if(monster != null) {
						m_knockBackDir = transform.position - monster.transform.position;
					}
					m_knockBackDir.y = 0.0f;
					m_knockBackDir.Normalize();
					m_knockBackTime = data.KnockBackTime;
					m_knockBackSpeed = data.KnockBackSpeed;
				}
			}
		}
	}

	private void OnDrawGizmos()
	{
	}

	private void OnDrawGizmosSelected()
	{
	}
}

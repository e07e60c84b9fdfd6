/*
 * Drives a dungeon scene. Awake registers the stage and indexes the spawn points, and Start
 * prepares ads and hero data and then calls Init. Init creates the player, pets and camera once,
 * then spawns monsters for the current floor or the timed boss. Monster and player deaths change
 * the floor counter and go through a fade: its fade-in callback tears down and re-runs Init, and
 * its fade-out callback spawns the next wave. eState controls that flow: in Next, Init and
 * OnAllDeathMonster spawn nothing until OnFinishFadeOut sets Game again, while server replies for
 * purchase checks and coupons arrive through DispatchWebPacket.
 */
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 게임 화면
public class StageGame : StageBase
{
    /// <summary>
    /// Intro is never assigned in this class; Game allows spawning, and Next holds spawning while a
    /// fade to the next wave runs.
    /// </summary>
    public enum EState
    {
        Intro,
        Game,       // 게임
        Next,       // 다음스테이지 이동
    }

    private Player m_player;                                     // 플레이어
    /// <summary>
    /// Starts at Intro, the enum default, until Start sets Game.
    /// </summary>
    private EState eState;                                       // 상태

    /// <summary>
    /// Sum of damage dealt to bosses in boss mode, reset by Init and shown on the boss result
    /// window.
    /// </summary>
    private int m_bossScore = 0;                                 // 보스모드 점수
    [SerializeField] private List<GameObject> m_spawnList = new List<GameObject>(); // 몬스터 스폰 리스트(층별 4마리)
    /// <summary>
    /// The key is the index into m_spawnList and the value is that spawn object's direct children,
    /// filled in Awake.
    /// </summary>
    private Dictionary<int, List<Transform>> m_spawnGroupList = 
        new Dictionary<int, List<Transform>>(); // 몬스터 그룹 리스트(하위 속성)

    [SerializeField] private List<Transform> m_playerSpawnList = 
        new List<Transform>();                  // 플레이어 스폰 리스트
    /// <summary>
    /// Camera position minus the first player spawn point, handed to CameraMgr.
    /// </summary>
    private Vector3 m_cameraOffset = Vector3.zero;               // 카메라 오프셋 

    /// <summary>
    /// Pet units currently in the scene, placed around the player by SpawnPet and removed one at a
    /// time by TeamOutPet.
    /// </summary>
    private List<Monster> m_petList = new List<Monster>();
    /// <summary>
    /// Seconds left in boss mode, counted down by Update and reset to AppDef.BOSS_TIME by Init.
    /// </summary>
    private float m_bossRemainTime = AppDef.BOSS_TIME;

    // 생성시 초기화
    private void Awake()
    {
        //  초기화
        SingletonMono<App>.Instance.Init();
        // Registered here so StageMgr.TimeScale and ChangeStage can find this stage as a
        // StageGame.
        SingletonMono<StageMgr>.Instance.CurrentStage = this;

        //  스폰한 몬스터 리스트 구해오기
        for (int i = 0; i < m_spawnList.Count; i++)
        {
            List<Transform> list = new List<Transform>();
            // Only direct children are collected, in hierarchy order; SpawnMonster and SpawnBoss
            // fill these points from front to back.
            foreach (Transform tm in m_spawnList[i].transform)
            {
                list.Add(tm);
            }
            // Runs in Awake so the groups exist before Start calls Init and spawns monsters.
            m_spawnGroupList.Add(i, list);
        }
    }

    // 시작시 초기화
    private void Start()
    {
        //  어드몹
        if (AppDef.FREE_VERSION && !Singleton<UserDataMgr>.Instance.m_db.removeAds)
        {
            // Ad services start only in the free build and only when ad removal was not bought.
            SingletonMono<AdmobMgr>.Instance.Init();
        }
        //  유니티 어드
        SingletonMono<UnityAdsMgr>.Instance.Init();

        //  유저 초기화
        int index = 0;
        // Hero slot 0 is guaranteed to exist, with level 1, before anything else reads it.
        HeroData heroData = Singleton<UserDataMgr>.Instance.m_db.FindHeroData(index);
        if(heroData == null)
        {
            heroData = new HeroData();
            heroData.index = index;
            heroData.level = 1;
            Singleton<UserDataMgr>.Instance.m_db.heroDataList.Add(heroData);
        }

        // The setting is global to the physics engine, so objects on the Collider and
        // ColliderPlayer layers pass through each other for the rest of the session.
        Physics.IgnoreLayerCollision(
            LayerMask.NameToLayer("Collider"),
            LayerMask.NameToLayer("ColliderPlayer"),
            true);

        // The state must be Game before Init runs, or Init would skip the first spawn.
        eState = EState.Game;
        Init();
    }

    /// <summary>
    /// True when the current floor is a multiple of BossFloor; with BossFloor 10, floors 10 and 20
    /// are boss floors and floor 15 is not. BossFloor must be nonzero, since the modulo throws on
    /// zero.
    /// </summary>
    public bool IsBossFloor()
    {
        int bossFloor = SingletonMono<TableMgr>.Instance.m_tableGame.m_list[0].BossFloor;
        int floor = Singleton<UserDataMgr>.Instance.GetDungeonData().floor;
        if (floor % bossFloor == 0)
        {
            return true;
        }
        return false;
    }

    public void Init()
    {
        // m_initData lives on UserDataMgr, not on this stage, so the creation block runs only once
        // until ClearAll resets the flag for the next scene; later Init calls made after fades
        // skip it and only respawn.
        if(Singleton<UserDataMgr>.Instance.m_initData == false)
        {
            Singleton<UserDataMgr>.Instance.m_initData = true;

            SingletonMono<SoundMgr>.Instance.RefreshOption();
            SingletonMono<SoundMgr>.Instance.Play("Field");

            //  플레이어 스폰
            int index = UnityEngine.Random.Range(0, m_playerSpawnList.Count);
            Transform playerSpawnTm = m_playerSpawnList[index];
            // The spot chosen here is overridden by SpawnPlayer further down.
            CreatePlayer(playerSpawnTm);

            //  펫 스폰
            CreatePet(Vector3.zero, Quaternion.identity);

            //  카메라 초기화
            InitCamera();

            //  첫 튜토리얼
            if (Singleton<UserDataMgr>.Instance.m_db.isTutorial == false)
            {
                Singleton<UserDataMgr>.Instance.m_db.isTutorial = true;
                // The flag is set before help opens, so help appears only on the very first run.
                SingletonUi<GuiHelp>.Instance.Open();
            }
            SingletonUi<GuiMenu>.Instance.RefreshBtn();
        }

        if (SingletonMono<StageMgr>.Instance.StageMode == EStageMode.Normal)
        {
            //  몬스터 스폰
            if (eState == EState.Game)
            {
                // Handles a saved floor whose kill count already reached MonsterSize. For example,
                // with MonsterSize 4 and killMonster 4, the floor goes up by one and kills restart
                // at 0 before spawning.
                if (Singleton<UserDataMgr>.Instance.GetDungeonData().killMonster >= SingletonMono<TableMgr>.Instance.m_tableGame.m_list[0].MonsterSize)
                {
                    Singleton<UserDataMgr>.Instance.GetDungeonData().floor += 1;
                    Singleton<UserDataMgr>.Instance.GetDungeonData().killMonster = 0;
                    Singleton<UserDataMgr>.Instance.AddMission(3);
                    Singleton<UserDataMgr>.Instance.m_db.heroHp = 0;
                }

                // The top-floor record rises only on iPhone (except for two excluded store types)
                // and on Android; on other platforms it is left unchanged.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (AppDef.STORE_TYPE != AppDef.EStore.SAMSUNG &&
                        AppDef.STORE_TYPE != AppDef.EStore.AMAZON &&
                        Singleton<UserDataMgr>.Instance.GetDungeonData().floor > Singleton<UserDataMgr>.Instance.GetDungeonTopFloor())
                    {
                        int floor = Singleton<UserDataMgr>.Instance.GetDungeonData().floor;
                        Singleton<UserDataMgr>.Instance.SetDungeonTopFloor(floor);
                    }
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    if (Singleton<UserDataMgr>.Instance.GetDungeonData().floor > Singleton<UserDataMgr>.Instance.GetDungeonTopFloor())
                    {
                        int floor = Singleton<UserDataMgr>.Instance.GetDungeonData().floor;
                        Singleton<UserDataMgr>.Instance.SetDungeonTopFloor(floor);
                    }
                }

                // The dungeon number selects which monster table rows SpawnMonster and SpawnBoss
                // may use.
                int dungeon = Singleton<UserDataMgr>.Instance.m_db.dungeon;
                if (IsBossFloor())
                {
                    SpawnBoss(dungeon);
                }
                else
                {
                    SpawnMonster(dungeon);
                }
            }
            else if (eState == EState.Next)
            {
                // In Next no monsters spawn here; OnFinishFadeOut spawns them once the fade ends.
                Singleton<UserDataMgr>.Instance.m_db.heroHp = 0;
            }
        }
        else if (SingletonMono<StageMgr>.Instance.StageMode == EStageMode.Boss)
        {
            Singleton<UserDataMgr>.Instance.m_db.heroHp = 0;
            // Boss mode draws from table rows whose Dungeon is 100, whatever dungeon the player is
            // in.
            SpawnBoss(100);
            m_bossRemainTime = AppDef.BOSS_TIME;
            m_bossScore = 0;
            // The timer and score are reset together so each boss run starts fresh on the menu.
            SingletonUi<GuiMenu>.Instance.SetBossTime(m_bossRemainTime);
            SingletonUi<GuiMenu>.Instance.SetBossScore(m_bossScore);
        }

        //  플레이어 스폰
        SpawnPlayer();

        //  펫 스폰
        SpawnPet();

        //  UI갱신
        SingletonUi<GuiMenu>.Instance.RefreshUserData();
        SingletonUi<GuiMenu>.Instance.RefreshFloor();
        SingletonUi<GuiMenu>.Instance.RefreshMode();

        //  소식
        bool newMission = Singleton<UserDataMgr>.Instance.m_db.IsNewMission();
        SingletonUi<GuiMenu>.Instance.NewActive(newMission);

        // 카메라 설정
        SingletonMono<CameraMgr>.Instance.SetPlayer(m_player);

        // The floor banner shows only in normal mode; a boss floor shows a Boss banner with a
        // warning sound instead of the number.
        if (SingletonMono<StageMgr>.Instance.StageMode == EStageMode.Normal)
        {
            int floor = Singleton<UserDataMgr>.Instance.GetDungeonData().floor;
            if (IsBossFloor())
            {
                SingletonUi<GuiFloor>.Instance.Play("Boss");
                SingletonMono<SoundMgr>.Instance.Play("Warning");
            }
            else
            {
                SingletonUi<GuiFloor>.Instance.Play(floor.ToString());
            }
        }
    }
    
    //  초기화 제거
    private void Clear()
    {
        // Stops running effects, shots, floating numbers, HP bars and items and removes monsters,
        // but keeps the player and pets, so a fade can re-run Init on the same units.
        SingletonMono<EffectMgr>.Instance.Stop();
        SingletonMono<ShotMgr>.Instance.Stop();
        SingletonMono<DamageNumberMgr>.Instance.Stop();
        SingletonMono<DamageCriticalMgr>.Instance.Stop();
        SingletonMono<DamageMissMgr>.Instance.Stop();
        SingletonMono<HpMgr>.Instance.Stop();
        SingletonMono<ItemMgr>.Instance.Stop();
        SingletonMono<UnitManager>.Instance.ClearMonster();
    }

    // 초기화 제거
    public void ClearAll()
    {
        // 사운드
        SingletonMono<SoundMgr>.Instance.Stop("Field");

        // Clear only stops things; the calls after it also release the pooled effects and shots
        // and destroy the pets and player.
        Clear();
        SingletonMono<EffectMgr>.Instance.Clear();
        SingletonMono<ShotMgr>.Instance.Clear();
        SingletonMono<UnitManager>.Instance.DestroyPet();
        SingletonMono<UnitManager>.Instance.DestroyPlayer();
        
        //  다음씬에서 다시 초기화
        Singleton<UserDataMgr>.Instance.m_initData = false;

        // 메뉴표시 해제
        SingletonMono<StageMgr>.Instance.ShowMenu(false);
    }

    // 사전 생성
    private void PreLoad()
    {
        SingletonMono<EffectMgr>.Instance.PreLoad();
        SingletonMono<ShotMgr>.Instance.PreLoad();
        SingletonMono<ItemMgr>.Instance.PreLoad();
        SingletonMono<SoundMgr>.Instance.PreLoad();
    }

    // 카메라 초기화
    private void InitCamera()
    {
        // Always measures from the first spawn point, whichever point the player used. For
        // example, a camera at (0,10,-8) and a spawn at (2,0,0) give an offset of (-2,10,-8).
        Transform spawn = m_playerSpawnList[0];
        m_cameraOffset = Camera.main.transform.position - spawn.position;
        SingletonMono<CameraMgr>.Instance.CameraOffset = m_cameraOffset;
    }

    //  플레이어 생성
    private void CreatePlayer(Transform tm) 
    {
        CreatePlayer(tm.position, tm.rotation);
    }

    private void CreatePlayer(Vector3 pos, Quaternion rot)
    {
        // An existing UnitManager player is reused and only moved. Otherwise a new one is built
        // from the hero table by heroIndex; if no row matches, m_player stays null.
        m_player = SingletonMono<UnitManager>.Instance.Player;
        if (m_player == null)
        {
            // 케릭 정보에서 캐릭 인덱스 가져옴
            int index = Singleton<UserDataMgr>.Instance.m_db.heroIndex;
            TableHero.Param param = SingletonMono<TableMgr>.Instance.m_tableHero.Find(index);
            if (param != null)
            {
                m_player = SingletonMono<UnitManager>.Instance.CreatePlayer(param);
                m_player.transform.position = pos;
                m_player.transform.rotation = rot;
                SingletonMono<UnitManager>.Instance.Player = m_player;
                m_player.CreateTargeting();
            }
        }
        else
        {
            m_player.transform.position = pos;
            m_player.transform.rotation = rot;
            // Targeting is created on both paths, so a reused player gets it again.
            m_player.CreateTargeting();
        }
    }

    /// <summary>
    /// Replaces the player unit with a fresh one built from the current heroIndex, keeping its
    /// position, rotation and auto attack and auto skill flags.
    /// </summary>
    public void ChangePlayer()
    {
        // 특성 원복
        bool isAutoAttack = false;
        bool isAutoSkill = false;

        // 제거전 캐릭의 속성을 취함
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        if (m_player != null)
        {
            // 기존 정보 저장
            isAutoAttack = m_player.IsAutoAttack;
            isAutoSkill = m_player.IsAutoSkill;

            // 공격한 데이터 제거
            SingletonMono<ShotMgr>.Instance.Stop();
            // Active and pooled shots are cleared along with the old unit.
            SingletonMono<ShotMgr>.Instance.Clear();

            // 캐릭 이전 위치 저장
            pos = m_player.transform.position;
            rot = m_player.transform.rotation;
            
            // 제거
            DestroyImmediate(m_player.gameObject);
            // Destroying immediately makes null comparisons on the Unity object true at once, so
            // CreatePlayer below sees UnitManager.Player as null and builds a new unit instead of
            // reusing the destroyed one.
            m_player = null;
        }

        // 다시 생성
        CreatePlayer(pos, rot);

        // 생성한 캐릭의 정보 치환
        m_player.Spawn(pos, rot);
        // With no previous player, the new unit starts at the origin with both auto flags off.
        m_player.IsAutoAttack = isAutoAttack;
        m_player.IsAutoSkill = isAutoSkill;

        // 카메라 설정
        SingletonMono<CameraMgr>.Instance.SetPlayer(m_player);
    }

    //  플레이어 스폰
    private void SpawnPlayer()
    {
        int index = UnityEngine.Random.Range(0, m_playerSpawnList.Count);
        Transform playerSpawnTm = m_playerSpawnList[index];
        // m_player must already exist; the first pass of Init creates it.
        m_player.Spawn(playerSpawnTm.position, playerSpawnTm.rotation);
    }

    // 펫 투입
    public void TeamInPet(PetData userPetData)
    {
        // Places the pet beside the player by its equip slot: slot 1 goes one unit left on x, slot
        // 2 one unit right, and any other slot one unit forward on z. Without a player, the pet
        // spawns at the origin.
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        if (m_player != null)
        {
            // 캐릭 이전 위치 참조            
            pos = m_player.transform.position;
            rot = m_player.transform.rotation;
            if (userPetData.equip == 1)
            {
                pos.x -= 1;
            }
            else if (userPetData.equip == 2)
            {
                pos.x += 1;
            }
            else
            {
                pos.z += 1;
            }
        }

        // Nothing spawns when the pet is not equipped or has no table row, since CreatePet then
        // returns null.
        Monster monster = CreatePet(userPetData);
        if (monster != null)
        {
            monster.Spawn(pos, rot);
        }
    }

    // 펫 파견
    public void TeamOutPet(PetData userPetData)
    {
        // Removes the unit built from this pet's own record; the break matters because the list
        // is changed inside the loop.
        for (int i = 0; i < m_petList.Count; i++)
        {
            Monster t = m_petList[i];
            if (t.UserPetData == userPetData)
            {
                DestroyImmediate(t.gameObject);
                m_petList.Remove(t);
                break;
            }
        }
    }

    //  펫 생성
    private Monster CreatePet(PetData userPetData)
    {
        // Only equipped pets (equip above 0) are built, and each is added to m_petList so SpawnPet
        // and TeamOutPet can see it.
        if (userPetData.equip > 0)
        {
            TablePet.Param param = SingletonMono<TableMgr>.Instance.m_tablePet.Find(userPetData.index);
            if (param != null)
            {
                Monster petMonster = SingletonMono<UnitManager>.Instance.CreatePet(userPetData, param);
                petMonster.transform.position = Vector3.zero;
                petMonster.transform.rotation = Quaternion.identity;
                m_petList.Add(petMonster);
                return petMonster;
            }
        }
        return null;
    }

    //  펫 미리 생성
    private void CreatePet(Vector3 pos, Quaternion rot)
    {
        // The list is emptied without destroying its units, then refilled with one unit per
        // equipped pet in petDataList order.
        m_petList.Clear();
        for (int i = 0; i < Singleton<UserDataMgr>.Instance.m_db.petDataList.Count; i++)
        {
            PetData petData = Singleton<UserDataMgr>.Instance.m_db.petDataList[i];
            if (petData.equip > 0)
            {
                TablePet.Param param = SingletonMono<TableMgr>.Instance.m_tablePet.Find(petData.index);
                if (param != null)
                {
                    Monster petMonster = SingletonMono<UnitManager>.Instance.CreatePet(petData, param);
                    petMonster.transform.position = pos;
                    petMonster.transform.rotation = rot;
                    m_petList.Add(petMonster);
                }
            }
        }
    }

    //  펫 스폰
    private void SpawnPet()
    {
        for (int i = 0; i < m_petList.Count; i++)
        {
            Monster petMonster = m_petList[i];

            Vector3 pos = m_player.transform.position;
            Quaternion rot = m_player.transform.rotation;
            // Offsets follow list position, not equip slot: the first pet goes left, the second
            // right, and every later one to the same spot one unit forward, so the third and later
            // pets overlap.
            if (i == 0)
            {
                pos.x -= 1;
            }
            else if (i == 1)
            {
                pos.x += 1;
            }
            else
            {
                pos.z += 1;
            }

            petMonster.Spawn(pos, rot);
        }
        
    }

    //  몬스터 스폰
    private void SpawnMonster(int dungeon)
    {
        //  몬스터는 일반만 참조한다.
        List<TableMonster.Param> normalParamList = new List<TableMonster.Param>();
        normalParamList.Clear();
        // Keeps only the non-boss rows of this dungeon; the list must not be empty, or the
        // indexing below throws.
        foreach (TableMonster.Param param in SingletonMono<TableMgr>.Instance.m_tableMonster.m_list)
        {
            if (param.IsBoss == false && param.Dungeon == dungeon)
            {
                normalParamList.Add(param);
            }
        }

        //  몬스더 스폰
        int spawnIndex = UnityEngine.Random.Range(0, m_spawnGroupList.Count);
        int monsterSize = SingletonMono<TableMgr>.Instance.m_tableGame.m_list[0].MonsterSize;
        // Only the monsters still owed on this floor spawn. MonsterSize 4 with killMonster 1 gives
        // 3, which take the first three points of one random group; the group's point count also
        // caps the number.
        int remainSize = monsterSize - Singleton<UserDataMgr>.Instance.GetDungeonData().killMonster;
        int count = 0;
        List<Transform> tmList = m_spawnGroupList[spawnIndex];
        foreach (Transform tm in tmList)
        {
            //  몬스터 스폰
            if (count >= remainSize)
            {
                break;
            }
            int monsterIndex = UnityEngine.Random.Range(0, normalParamList.Count);
            TableMonster.Param monsterParam = normalParamList[monsterIndex];
            SingletonMono<UnitManager>.Instance.SpawnMonster(monsterParam, tm);
            count++;
        }
    }

    //  보스몬스더 스폰
    private void SpawnBoss(int dungeon)
    {
        // The kill count restarts so the boss floor counts from zero.
        Singleton<UserDataMgr>.Instance.GetDungeonData().killMonster = 0;

        //  몬스터는 일반만 참조한다.
        List<TableMonster.Param> normalParamList = new List<TableMonster.Param>();
        normalParamList.Clear();
        
        //  보스만 참조한다.
        List<TableMonster.Param> bossParamList = new List<TableMonster.Param>();
        bossParamList.Clear();
        
        foreach (TableMonster.Param param in SingletonMono<TableMgr>.Instance.m_tableMonster.m_list)
        {
            // Rows of other dungeons are skipped, and the rest are split into normal and boss
            // lists.
            if (param.Dungeon != dungeon)
                continue;

            if (param.IsBoss == false)
            {
                normalParamList.Add(param);
            }
            else
            {
                bossParamList.Add(param);
            }
        }

        //  보스몬스터 스폰
        int spawnIndex = UnityEngine.Random.Range(0, m_spawnGroupList.Count);
        int pointIndex = 0;
        List<Transform> tmList = m_spawnGroupList[spawnIndex];
        foreach (Transform tm in tmList)
        {
            // The first point of the chosen group gets a random boss and every other point a
            // normal monster, so a group of 4 gives one boss and three others. An empty list
            // leaves its points unfilled.
            if (pointIndex == 0)
            {
                //  보스몬스턱 스폰
                if (bossParamList.Count > 0)
                {
                    int monsterIndex = UnityEngine.Random.Range(0, bossParamList.Count);
                    TableMonster.Param monsterParam = bossParamList[monsterIndex];
                    SingletonMono<UnitManager>.Instance.SpawnMonster(monsterParam, tm);
                }
            }
            else
            {
                //  몬스터 스폰
                if (normalParamList.Count > 0)
                {
                    int monsterIndex = UnityEngine.Random.Range(0, normalParamList.Count);
                    TableMonster.Param monsterParam = normalParamList[monsterIndex];
                    SingletonMono<UnitManager>.Instance.SpawnMonster(monsterParam, tm);
                }
            }

            // Incremented even when nothing spawned, so only the first point can ever hold a boss.
            pointIndex++;
        }
    }

    //  몬스터가 사망했다.
    public void OnDeathMonster()
    {
        // In boss mode any monster death ends the run with the result window, and no experience is
        // given.
        if (SingletonMono<StageMgr>.Instance.StageMode == EStageMode.Boss)
        {
            SingletonUi<GuiBossResult>.Instance.Open();
            SingletonUi<GuiBossResult>.Instance.SetScore(m_bossScore);
            return;
        }

        //  경험치 획득
        int exp = Func.GetDropExp();

        // 의상 경험치 보너스
        exp += Func.GetCostumeRewardExp(exp);
        // Experience is the drop amount plus the costume bonus computed from that amount.
        Singleton<UserDataMgr>.Instance.m_db.userInfo.exp += exp;
        // At most one level is gained per death and the excess carries over. With 90 of 100 and a
        // gain of 25, exp reaches 115, the level rises by one and exp becomes 15.
        if (Singleton<UserDataMgr>.Instance.m_db.userInfo.exp >= Func.GetLevelUpExp())
        {
            int nextExp = Singleton<UserDataMgr>.Instance.m_db.userInfo.exp - Func.GetLevelUpExp();
            Singleton<UserDataMgr>.Instance.m_db.userInfo.level += 1;
            Singleton<UserDataMgr>.Instance.m_db.userInfo.exp = nextExp;
            Singleton<UserDataMgr>.Instance.AddMission(4);
        }
        SingletonUi<GuiMenu>.Instance.RefreshUserData();      

        // Floor progress is checked only while in Game, so deaths during a transition cannot
        // advance the floor twice.
        if (eState == EState.Game)
        {
            int monstersize = SingletonMono<TableMgr>.Instance.m_tableGame.m_list[0].MonsterSize;
            if (IsBossFloor())
            {
                // Boss floors clear after 5 kills instead of MonsterSize.
                monstersize = 5;
            }

            // killMonster is read here but not incremented by this method.
            if (Singleton<UserDataMgr>.Instance.GetDungeonData().killMonster >= monstersize)
            {
                Singleton<UserDataMgr>.Instance.GetDungeonData().floor += 1;
                Singleton<UserDataMgr>.Instance.GetDungeonData().killMonster = 0;

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (AppDef.STORE_TYPE != AppDef.EStore.SAMSUNG &&
                        AppDef.STORE_TYPE != AppDef.EStore.AMAZON &&
                        Singleton<UserDataMgr>.Instance.GetDungeonData().floor > Singleton<UserDataMgr>.Instance.GetDungeonTopFloor())
                    {
                        int floor = Singleton<UserDataMgr>.Instance.GetDungeonData().floor;
                        Singleton<UserDataMgr>.Instance.SetDungeonTopFloor(floor);
                    }
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    if (Singleton<UserDataMgr>.Instance.GetDungeonData().floor > Singleton<UserDataMgr>.Instance.GetDungeonTopFloor())
                    {
                        int floor = Singleton<UserDataMgr>.Instance.GetDungeonData().floor;
                        Singleton<UserDataMgr>.Instance.SetDungeonTopFloor(floor);
                    }
                }

                Singleton<UserDataMgr>.Instance.AddMission(3);
                // Switching to Next before the coroutine starts blocks respawns from
                // OnAllDeathMonster and makes the fade's Init skip spawning.
                eState = EState.Next;
                StartCoroutine(NextStage());
            }
        }
    }

    // 보스 데미지 점수
    public void OnDamageBoss(int damage)
    {
        // Every point of damage to a boss adds one to the score.
        m_bossScore += damage;
        SingletonUi<GuiMenu>.Instance.SetBossScore(m_bossScore);
    }

    //  플레이어가 죽었다.
    public void OnDeathPlayer()
    {
        if (SingletonMono<StageMgr>.Instance.StageMode == EStageMode.Normal)
        {
            // Death drops the player back one floor, never below 1, and restarts that floor's kill
            // count before fading through the same callbacks as a floor clear.
            eState = EState.Next;
            if (Singleton<UserDataMgr>.Instance.GetDungeonData().floor > 1)
            {
                 Singleton<UserDataMgr>.Instance.GetDungeonData().floor -= 1;
            }
            Singleton<UserDataMgr>.Instance.GetDungeonData().killMonster = 0;
            SingletonUi<GuiFade>.Instance.Open();
            SingletonUi<GuiFade>.Instance.Play(gameObject, "OnFinishFadeIn", "OnFinishFadeOut");
        }
        else if (SingletonMono<StageMgr>.Instance.StageMode == EStageMode.Boss)
        {
            BossModeEnd();
        }
    }

    private void BossModeEnd()
    {
        // Guarded because Update calls this every frame once the timer reaches zero, and a player
        // death may call it too.
        if (SingletonUi<GuiBossResult>.Instance.IsOpen() == false)
        {
            SingletonUi<GuiBossResult>.Instance.Open();
            SingletonUi<GuiBossResult>.Instance.SetScore(m_bossScore);
        }
    }

    // 몬스터 사망이후 지정된 시간 뒤 다음 스폐이지로 이동
    private IEnumerator NextStage()
    {
        // A three-second pause after the floor is cleared, before the fade starts.
        yield return new WaitForSeconds(3.0f);
        SingletonUi<GuiFade>.Instance.Open();
        // The callbacks are passed by name, so renaming OnFinishFadeIn or OnFinishFadeOut breaks
        // this path.
        SingletonUi<GuiFade>.Instance.Play(gameObject, "OnFinishFadeIn", "OnFinishFadeOut");
    }

    //  보상받기
    public void Rebirth()
    {
        // Resets progress through a fade. Units are cleared now and the Next state stops respawns;
        // the reset of level, floor, items and skills happens in OnFinishFadeIn_Rebirth once the
        // screen is covered.
        SingletonUi<GuiFade>.Instance.Open();
        SingletonUi<GuiFade>.Instance.Play(gameObject, "OnFinishFadeIn_Rebirth", "OnFinishFadeOut");

        Clear();

        eState = EState.Next;
        m_player.Rebirth();
    }

    private void OnFinishFadeIn_Rebirth()
    {
        // Runs as the fade-in callback. Clear already ran in Rebirth, so this goes straight to
        // resetting data and re-running Init, which spawns nothing in Next.
        Singleton<UserDataMgr>.Instance.m_db.userInfo.level = 1;
        Singleton<UserDataMgr>.Instance.m_db.userInfo.exp = 0;
        Singleton<UserDataMgr>.Instance.GetDungeonData().floor = 1;
        Singleton<UserDataMgr>.Instance.GetDungeonData().killMonster = 0;

        Singleton<UserDataMgr>.Instance.m_db.itemDataList.Clear();
        Singleton<UserDataMgr>.Instance.m_db.skillDataList.Clear();
        
        Singleton<UserDataMgr>.Instance.AddMission(0);

        //  다시 시작
        Init();
    }

    private void OnFinishFadeIn()
    {
        // Tears down the floor while the screen is covered; Init then places the units again, and
        // OnFinishFadeOut spawns the monsters.
        Clear();
        Init();
    }


    private void OnFinishFadeOut()
    {
        int dungeon = Singleton<UserDataMgr>.Instance.m_db.dungeon;
        // Returning to Game here is what re-enables spawning after a transition.
        eState = EState.Game;

        if (IsBossFloor())
        {
            //  해당층 보스 스폰
            SpawnBoss(dungeon);
        }
        else
        {
            //  몬스터 스폰
            SpawnMonster(dungeon);
        }
    }

    public void OnAllDeathMonster()
    {
        int dungeon = Singleton<UserDataMgr>.Instance.m_db.dungeon;
        // When a wave is wiped out but the floor is not yet cleared, another wave of the remaining
        // count spawns; in Next nothing happens.
        if (eState == EState.Game)
        {
            SpawnMonster(dungeon);
        }
    }


    /// <summary>
    /// The parameter hides the eState field, so this never changes the stage's own state; Next
    /// reloads the game scene through StageMgr, and Game does nothing.
    /// </summary>
    public void ChangeState(EState eState)
    {
        switch (eState)
        {
            case EState.Game:
                break;
            case EState.Next:
                SingletonMono<StageMgr>.Instance.ChangeStage(EStage.Game);
                break;
        }
    }

    private void Update()
    {
        if (SingletonMono<StageMgr>.Instance.StageMode == EStageMode.Boss)
        {
            // Counts down only in boss mode, is clamped at zero before being shown, and ends the
            // run once it reaches zero.
            m_bossRemainTime -= Time.deltaTime;
            if(m_bossRemainTime < 0)
            {
                m_bossRemainTime = 0;
            }
            SingletonUi<GuiMenu>.Instance.SetBossTime(m_bossRemainTime);
            if (m_bossRemainTime <= 0)
            {
                // 보스모드 종료
                BossModeEnd();
            }
        }
    }

    // 웹 응답 처리
    public override bool DispatchWebPacket(WebPacket pak)
    {
        // Returns true for the packet ids handled here and false for any other id.
        switch (pak.GetInt("id"))
        {
            // 구글 인앱 결제에 대한 검증 응답
            case 2:
                WEB_VERITY_GOOGLE_ACK(pak);
                return true;

            // 유니티 광고로 얻은 루비
            case 4:
                WEB_VERITY_GOOGLE_ADV_ACK(pak);
                return true;
                
            // 쿠폰 보상 요청 응답
            case 6:
                WEB_COUPON_ACK(pak);
                return true;
        }

        return false;
    }
    
    // 구글 인앱 결제에 대한 검증 응답
    private void WEB_VERITY_GOOGLE_ACK(WebPacket pak)
    {
        // The waiting indicator closes first, whatever the outcome.
        SingletonUi<GuiIndicator>.Instance.Close();

        string sku = pak.GetString("sku");
        int verify = pak.GetInt("verify");
        // Only verify 1 completes the purchase for that sku; any other value shows the text under
        // shop_iap_hack and grants nothing.
        if (verify == 1)
        {
            SingletonMono<SamsungMgr>.Instance.PurchaseComplete(sku);
        }
        else
        {
            string str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_iap_hack");
            SingletonUi<GuiMsgBox>.Instance.Open(str, GuiMsgBox.EType.Ok);
        }
    }

    // 유니티 광고로 얻은 루비에 대한 검증 응답
    private void WEB_VERITY_GOOGLE_ADV_ACK(WebPacket pak)
    {
        // Same handling as the in-app purchase reply, applied to the ruby reward earned through a
        // Unity ad.
        SingletonUi<GuiIndicator>.Instance.Close();

        string sku = pak.GetString("sku");
        int verify = pak.GetInt("verify");
        if (verify == 1)
        {
            SingletonMono<SamsungMgr>.Instance.PurchaseComplete(sku);
        }
        else
        {
            string str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("shop_iap_hack");
            SingletonUi<GuiMsgBox>.Instance.Open(str, GuiMsgBox.EType.Ok);
        }
    }

    // 쿠폰 보상 요청 응답
    private void WEB_COUPON_ACK(WebPacket pak)
    {
        SingletonUi<GuiIndicator>.Instance.Close();

        int couponType = pak.GetInt("RetCouponType");
        int luby = pak.GetInt("RetLuby");
        int gold = pak.GetInt("RetGold");

        int ret = pak.GetInt("Return");

        // Used coupon types are kept per month: when the current month string differs from the
        // saved one, the list is cleared, so each coupon type can be used once a month.
        string curMonth = Singleton<TimeMgr>.Instance.GetMonth();
        string saveMonth = Singleton<UserDataMgr>.Instance.m_db.month;
        if (curMonth.Equals(saveMonth) == false)
        {
            Singleton<UserDataMgr>.Instance.m_db.month = curMonth;
            Singleton<UserDataMgr>.Instance.m_db.useCouponType.Clear();
        }
        
        string str = string.Empty;
        // A type already used this month is rejected locally before the server result is checked,
        // so no reward is added even if Return is 0.
        if (Singleton<UserDataMgr>.Instance.m_db.useCouponType.Contains(couponType.ToString()))
        {
            str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_already_account");
            SingletonUi<GuiMsgBox>.Instance.Open(str, GuiMsgBox.EType.Ok);
            return;
        }

        // Return 0 records the type and adds the luby and gold; 2 and 3 show their own messages,
        // and any other code shows nothing.
        if (ret == 0)
        {
            Singleton<UserDataMgr>.Instance.m_db.useCouponType.Add(couponType.ToString());
            Singleton<UserDataMgr>.Instance.m_db.userInfo.luby += luby;
            Singleton<UserDataMgr>.Instance.Gold += gold;
            SingletonUi<GuiMenu>.Instance.RefreshUserData();
            str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_complete");
            SingletonUi<GuiMsgBox>.Instance.Open(str, GuiMsgBox.EType.Ok);
        }
        else if (ret == 2)
        {
            str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_not_exist");
            SingletonUi<GuiMsgBox>.Instance.Open(str, GuiMsgBox.EType.Ok);
        }
        else if (ret == 3)
        {
            str = SingletonMono<TableMgr>.Instance.m_tableText.GetText("coupon_already_use");
            SingletonUi<GuiMsgBox>.Instance.Open(str, GuiMsgBox.EType.Ok);
        }
    }
}

/*
 * Sets up the title stage: Awake registers it as the current stage, initializes App and sets music
 * volume from the saved option, then Start reuses or creates the player and starts a platform
 * sign-in. Awake runs before Start, so App is initialized before the player is created.
 */
using UnityEngine;

public class StageTitle : StageBase
{
    [SerializeField]
    private AudioSource m_audioBgm;
    private Player m_player;
    public StageTitle()
    {
    }
    void Awake()
    {
        StageMgr.Instance.CurrentStage = this;
        App.Instance.Init();
        // The source is only made silent or audible, never stopped.
        if (Singleton<UserDataMgr>.Instance.m_db.optionData.bgmOn)
        {
            m_audioBgm.volume = 1.0f;
        }
        else
        {
            m_audioBgm.volume = 0.0f;
        }
    }
    // Use this for initialization
    void Start()
    {
        CreatePlayer(Vector3.zero, Quaternion.identity);
        if (Application.platform == RuntimePlatform.Android)
        {
            // Android Googleログイン
            if (AppDef.STORE_TYPE != AppDef.EStore.SAMSUNG && 
                AppDef.STORE_TYPE != AppDef.EStore.AMAZON)
            {
                AndroidPlayGameMgr.Instance.Login();
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // iosゲームセンターログイン
            IOSMgr.Instance.Login();
        }
    }
    // Update is called once per frame
    void Update()
    {
    }
    private void CreatePlayer(Vector3 pos, Quaternion rot)
    {
        m_player = UnitManager.Instance.Player;
        // A player already held by UnitManager is reused instead of creating another one.
        if (m_player == null)
        {
            int heroIndex = Singleton<UserDataMgr>.Instance.m_db.heroIndex;
            TableHero.Param param = TableMgr.Instance.m_tableHero.Find(heroIndex);
            // If no hero row matches heroIndex, no player is created here.
            if (param != null)
            {
                m_player = UnitManager.Instance.CreatePlayer(param);
                m_player.transform.position = pos;
                m_player.transform.rotation = rot;
                // Registering the new player lets later calls reuse it.
                UnitManager.Instance.Player = m_player;
            }
        }
        // Weapons are refreshed for reused and newly created players alike.
        if (m_player != null)
        {
            m_player.RefreshWeapon();
        }
    }
}

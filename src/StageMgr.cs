/*
 * Holds the active stage and the stage mode, pauses and resumes the game around the menu while
 * showing banner and interstitial ads, and counts down ad timers every frame. ChangeStage picks a
 * scene from the mode and dungeon, tears down a running StageGame before going to the title, and
 * loads the scene asynchronously behind a loading window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

//  스테이지 관리자
public class StageMgr : SingletonMono<StageMgr>
{
    /// <summary>
    /// Set by StageGame in Awake; TimeScale and ChangeStage test whether it is a StageGame.
    /// </summary>
    private StageBase m_currentStage;
    private AsyncOperation m_async;

    //  메뉴활성화
    private bool m_isShowMenu = false;
    public bool IsShowMenu { get { return m_isShowMenu; } }

    //  기타
    private float m_frontAdsRemainTime = 0;
    /// <summary>
    /// Read by StageGame to choose between normal floors and the timed boss run, and by ChangeStage
    /// to pick the scene.
    /// </summary>
    private EStageMode m_stageMode = EStageMode.Normal; // 현재 스테이지 모드

    public StageBase CurrentStage
    {
        get => m_currentStage;
        set => m_currentStage = value;
    }

    public EStageMode StageMode
    {
        get => m_stageMode;
        set => m_stageMode = value;
    }

    // 스테이지 모드와는 다르게 일반모드 중에도 광고 보일수 있어야 하니까 분리
    public void ShowMenu(bool show)
    {
        // Opening the menu freezes game time and shows ads; closing it resumes time, hides the
        // banner and saves user data.
        m_isShowMenu = show;
        if (show)
        {
            TimeScale(0);
            ShowAdmob(true);
        }
        else
        {
            TimeScale(1);
            ShowAdmob(false);
            Singleton<UserDataMgr>.Instance.Save();
        }
    }
    
    public void ShowAdmob(bool show)
    {
        if (AppDef.FREE_VERSION == false)
            return;

        // No ads appear in the paid build or after ad removal was bought. An interstitial also
        // waits for the tutorial flag, a loaded ad and FRONT_ADS_WAIT_TIME since the last one.
        if (AppDef.FREE_VERSION && !Singleton<UserDataMgr>.Instance.m_db.removeAds)
        {
            if (show)
            {
                SingletonMono<AdmobMgr>.Instance.ShowBanner(true);
                if (m_frontAdsRemainTime <= 0
                    && Singleton<UserDataMgr>.Instance.m_db.isTutorial
                    && SingletonMono<AdmobMgr>.Instance.IsLoadedInterstitial())
                {
                    m_frontAdsRemainTime = AppDef.FRONT_ADS_WAIT_TIME;
                    SingletonMono<AdmobMgr>.Instance.ShowInterstitial();
                }
            }
            else
            {
                SingletonMono<AdmobMgr>.Instance.ShowBanner(false);
            }
        }
    }

    private void Update()
    {
        // Timers decrement only while positive, so they stop at or just below zero; the two Unity
        // ad timers are stored in user data.
        if (m_frontAdsRemainTime > 0)
        {
            m_frontAdsRemainTime -= Time.deltaTime;
        }

        if (Singleton<UserDataMgr>.Instance.m_db.unityAdsRemainTime > 0)
        {
            Singleton<UserDataMgr>.Instance.m_db.unityAdsRemainTime -= Time.deltaTime;
        }

        if (Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyRemainTime > 0)
        {
            Singleton<UserDataMgr>.Instance.m_db.unityAdsLubyRemainTime -= Time.deltaTime;
        }
    }

    public void TimeScale(float timeScale)
    {
        // Does nothing unless the current stage is a StageGame; otherwise it scales the Game time
        // channel, effects, shots and units together.
        StageGame sceneGame = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;
        if (sceneGame == null)
            return;

        Singleton<TimeMgr>.Instance.SetTimeScale("Game", timeScale);
        SingletonMono<EffectMgr>.Instance.TimeScale(timeScale);
        SingletonMono<ShotMgr>.Instance.TimeScale(timeScale);
        SingletonMono<UnitManager>.Instance.TimeScale(timeScale);
    }

    //  씬변경
    public void ChangeStage(EStage eStage)
    {
        switch (eStage)
        {
            case EStage.Title:
                StageGame sceneGame = CurrentStage as StageGame;
                if (sceneGame != null)
                {
                    sceneGame.ClearAll();
                }
                LoadScene("StageTitle");
                break;

            case EStage.Game:
                // Normal mode loads the scene for dungeon 1 or 2 and falls back to Dungeon_1 for
                // any other value; boss mode always loads Dungeon_2.
                if (m_stageMode == EStageMode.Normal)
                {
                    if (Singleton<UserDataMgr>.Instance.m_db.dungeon == 1)
                    {
                        LoadScene("Dungeon_1");
                    }
                    else if (Singleton<UserDataMgr>.Instance.m_db.dungeon == 2)
                    {
                        LoadScene("Dungeon_2");
                    }
                    else
                    {
                        // 혹시 몰라 던전1로 강제 초기화
                        LoadScene("Dungeon_1");
                    }
                }
                else if (m_stageMode == EStageMode.Boss)
                {
                    LoadScene("Dungeon_2");
                }
                break;
        }
    }

    private void LoadScene(string name)
    {
        StartCoroutine(LoadSceneAsync(name));
    }

    private IEnumerator LoadSceneAsync(string name)
    {
        SingletonUi<GuiLoading>.Instance.Open();
        SingletonUi<GuiLoading>.Instance.Pregress(0);

        m_async = SceneManager.LoadSceneAsync(name);
        while (!m_async.isDone)
        {
            // Unity reports 0.9 while a load waits for activation, so dividing by 0.9 maps the bar
            // to 0 to 1; for example, 0.45 shows as 0.5.
            float progress = Mathf.Clamp01(m_async.progress / 0.9f);
            SingletonUi<GuiLoading>.Instance.Pregress(progress);
            yield return null;
        }
        
        SingletonUi<GuiLoading>.Instance.Close();
    }

    private void OnFinishFadeIn()
    {
        // m_async is set only by LoadSceneAsync, so this needs a load to have started.
        m_async.allowSceneActivation = true;
    }

    public string GetActiveSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }
}

/*
 * Android game services: sign-in at the title, the top-floor leaderboard (post and show), and the user
 * data saved to and loaded from the cloud.
 */
using UnityEngine;
using Platform;

public class AndroidPlayGameMgr : SingletonMono<AndroidPlayGameMgr>
{
    private const string LEADERBOARD_FLOOR = "top_floor";

    public void Login()
    {
        GameServices.Android.SignIn();
    }

    public void PostLeaderboard(int floor)
    {
        GameServices.Android.ReportScore(LEADERBOARD_FLOOR, floor);
    }

    public void ShowLeaderboard()
    {
        GameServices.Android.ShowLeaderboard(LEADERBOARD_FLOOR);
    }

    public void SaveToCloud()
    {
        GameServices.Android.SaveToCloud(Singleton<UserDataMgr>.Instance.GetData());
    }

    public void LoadFromCloud()
    {
        string data = GameServices.Android.LoadFromCloud();
        if (data == null)
        {
            return;
        }

        // 클라우드 데이터로 교체 (SetData 가 바로 저장)
        // Then the dungeon is rebuilt from the loaded records, as the dungeon buttons do; the new
        // stage's Init relabels the menu.
        Singleton<UserDataMgr>.Instance.SetData(data);
        var currentStage = SingletonMono<StageMgr>.Instance.CurrentStage as StageGame;
        if (currentStage != null) currentStage.ClearAll();
        SingletonMono<StageMgr>.Instance.ChangeStage(EStage.Game);
    }
}

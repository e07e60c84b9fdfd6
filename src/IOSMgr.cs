/*
 * iOS services: Game Center sign-in and the top-floor leaderboard (post and show), the installed version
 * put into UserDataMgr.m_version, and the App Store version check that prints when an update exists.
 */
using System;
using UnityEngine;
using Platform;

public class IOSMgr : SingletonMono<IOSMgr>
{
    private const string LEADERBOARD_FLOOR = "top_floor";

    public void Login()
    {
        GameServices.IOS.SignIn();
    }

    public void VersionName()
    {
        Singleton<UserDataMgr>.Instance.m_version = AppVersion.Installed();
    }

    public void CheckUpdate()
    {
        string market = AppVersion.Market(Application.bundleIdentifier);
        if (new Version(market) > new Version(AppVersion.Installed()))
        {
            Debug.Log("Update available: " + AppVersion.Installed() + " -> " + market);
        }
    }

    public void PostLeaderboard(int floor)
    {
        GameServices.IOS.ReportScore(LEADERBOARD_FLOOR, floor);
    }

    public void ShowLeaderboard()
    {
        GameServices.IOS.ShowLeaderboard(LEADERBOARD_FLOOR);
    }
}

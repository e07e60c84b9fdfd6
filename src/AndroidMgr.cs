/*
 * Android app information: Init takes the package name, VersionReq puts the installed version into
 * UserDataMgr.m_version (shown in the options), MarketVersionReq compares it with the store's version and
 * prints when an update exists.
 */
using System;
using UnityEngine;
using Platform;

public class AndroidMgr : SingletonMono<AndroidMgr>
{
    private string m_packageName = string.Empty;

    public void Init()
    {
        m_packageName = Application.bundleIdentifier;
    }

    public void VersionReq()
    {
        Singleton<UserDataMgr>.Instance.m_version = AppVersion.Installed();
    }

    public void MarketVersionReq()
    {
        string market = AppVersion.Market(m_packageName);
        if (new Version(market) > new Version(AppVersion.Installed()))
        {
            Debug.Log("Update available: " + AppVersion.Installed() + " -> " + market);
        }
    }
}

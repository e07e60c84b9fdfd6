/*
 * Game time by named channel. Each channel ("Game" for the battle) has its own time scale, so the
 * menu can freeze the battle while the UI keeps running; delta times are Unity's times the
 * channel scale (an unknown channel runs at 1). Also formats timers and today's date keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeMgr : Singleton<TimeMgr>
{
	private Dictionary<string, float> m_timeScaleMap = new Dictionary<string, float>();

	public void Init()
	{
		m_timeScaleMap.Clear();
	}

	public void SetTimeScale(string channel, float timeScale)
	{
		m_timeScaleMap[channel] = timeScale;
	}

	public float GetTimeScale(string channel)
	{
		float timeScale;
		if (m_timeScaleMap.TryGetValue(channel, out timeScale))
			return timeScale;
		return 1.0f;
	}

	public float GetDeltaTime(string channel)
	{
		return Time.deltaTime * GetTimeScale(channel);
	}

	public float GetFixedDeltaTime(string channel)
	{
		return Time.fixedDeltaTime * GetTimeScale(channel);
	}

	/// <summary>
	/// "mm:ss", or "h:mm:ss" from one hour on: 75 gives "01:15", 3725 gives "1:02:05".
	/// </summary>
	public string GetTimeString(int seconds)
	{
		if (seconds < 0)
			seconds = 0;
		int hour = seconds / 3600;
		int min = (seconds / 60) % 60;
		int sec = seconds % 60;
		if (hour > 0)
			return string.Format("{0}:{1:00}:{2:00}", hour, min, sec);
		return string.Format("{0:00}:{1:00}", min, sec);
	}

	public string GetToday()
	{
		return System.DateTime.Now.ToString("yyyyMMdd");
	}

	public string GetMonth()
	{
		return System.DateTime.Now.ToString("yyyyMM");
	}
}

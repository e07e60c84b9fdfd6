/*
 * Plays sounds by name. Each name gets its own AudioSource on this object, with the clip
 * "Sound/<name>" loaded on first use (or by PreLoad). "Field" is the music and follows the BGM
 * option; every other name is an effect and follows the SFX option. The music loops, and when it
 * is switched off it keeps playing silently, so switching it on again resumes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundMgr : SingletonMono<SoundMgr>
{
	private const string BGM_NAME = "Field";

	private Dictionary<string, AudioSource> m_sourceMap = new Dictionary<string, AudioSource>();

	public void Play(string name)
	{
		// FSM sound cells may be empty.
		if (string.IsNullOrEmpty(name))
			return;

		AudioSource source = GetSource(name);
		source.volume = IsOn(name) ? 1.0f : 0.0f;
		if (name != BGM_NAME && !IsOn(name))
			return;

		source.Play();
	}

	public void Stop(string name)
	{
		AudioSource source;
		if (!string.IsNullOrEmpty(name) && m_sourceMap.TryGetValue(name, out source))
			source.Stop();
	}

	/// <summary>
	/// Applies the saved BGM and SFX switches to every source: off mutes the music and stops the
	/// effects.
	/// </summary>
	public void RefreshOption()
	{
		foreach (KeyValuePair<string, AudioSource> it in m_sourceMap)
		{
			bool on = IsOn(it.Key);
			it.Value.volume = on ? 1.0f : 0.0f;
			if (!on && it.Key != BGM_NAME)
				it.Value.Stop();
		}
	}

	/// <summary>
	/// Loads the music, the fixed UI sounds and every sound the FSM table names.
	/// </summary>
	public void PreLoad()
	{
		GetSource(BGM_NAME);
		GetSource("Warning");
		GetSource("UiButton");
		foreach (TableFsm.Param param in SingletonMono<TableMgr>.Instance.m_tableFsm.m_list)
		{
			if (!string.IsNullOrEmpty(param.Sound)) GetSource(param.Sound);
			if (!string.IsNullOrEmpty(param.Voice)) GetSource(param.Voice);
			if (!string.IsNullOrEmpty(param.HitSound)) GetSource(param.HitSound);
		}
	}

	private bool IsOn(string name)
	{
		OptionData option = Singleton<UserDataMgr>.Instance.m_db.optionData;
		return name == BGM_NAME ? option.bgmOn : option.sfxOn;
	}

	private AudioSource GetSource(string name)
	{
		AudioSource source;
		if (!m_sourceMap.TryGetValue(name, out source))
		{
			source = gameObject.AddComponent<AudioSource>();
			source.clip = SingletonMono<AssetBundleMgr>.Instance.Load("Sound/" + name, typeof(AudioClip)) as AudioClip;
			source.loop = name == BGM_NAME;
			m_sourceMap.Add(name, source);
		}
		return source;
	}
}

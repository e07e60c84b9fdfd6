/*
 * Text table: every UI string by key in Korean, English and Japanese. GetText picks the column of
 * the saved language; an unknown key comes back as the key itself.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableText
{
	[Serializable]
	public class Param
	{
		public string Key;
		public string Korean;
		public string English;
		public string Japan;
	}

	public List<Param> m_list = new List<Param>();

	public string GetText(string key)
	{
		foreach (Param param in m_list)
		{
			if (param.Key != key)
				continue;

			switch (Singleton<UserDataMgr>.Instance.m_db.language)
			{
			case "Korean":
				return param.Korean;
			case "Japan":
				return param.Japan;
			default:
				return param.English;
			}
		}
		return key;
	}
}

/*
 * Mission table: Index is the counter UserDataMgr.AddMission raises (0 rebirth, 2 kill, 3 floor
 * cleared, 4 level up, 5 equipment upgrade, 6 skill upgrade); Size counts complete one, which pays
 * RewardLuby.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableMission
{
	[Serializable]
	public class Param
	{
		public int Index;
		public string Text;
		public int Size;
		public int RewardLuby;
	}

	public List<Param> m_list = new List<Param>();

	public Param Find(int index)
	{
		return m_list.Find(param => param.Index == index);
	}
}

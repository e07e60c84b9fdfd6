/*
 * Game rules table, one row: every BossFloor-th floor is a boss floor, MonsterSize kills clear a
 * floor, and rebirth opens from RebirthFloor.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableGame
{
	[Serializable]
	public class Param
	{
		public int BossFloor;
		public int MonsterSize;
		public int RebirthFloor;
	}

	public List<Param> m_list = new List<Param>();
}

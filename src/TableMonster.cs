/*
 * Monster table: the rows each dungeon spawns (Dungeon 1 normal, 2 hard, 100 the boss run),
 * IsBoss rows for boss floors. Hp and Atk are floor-1 values that Func scales with the floor; Def,
 * CriRate and EvadeRate are used as they are.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableMonster
{
	[Serializable]
	public class Param
	{
		public int Index;
		public int Dungeon;
		public bool IsBoss;
		public string Prefab;
		public int Hp;
		public int Atk;
		public int Def;
		public int CriRate;
		public int EvadeRate;
		public float MoveSpeed;
	}

	public List<Param> m_list = new List<Param>();
}

/*
 * Stat table: the blue-stone upgrades of GuiStat. Each level adds Stat to the stat of its Type
 * (the percent types CriRate, RunSpeed, EvadeRate and PetRunSpeed in percent) and costs Price blue
 * stones.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableStat
{
	public enum EType
	{
		Hp,
		Atk,
		Def,
		CriRate,
		CriPower,
		RunSpeed,
		EvadeRate,
		SkillPower,
		PetAtk,
		PetRunSpeed,
	}

	[Serializable]
	public class Param
	{
		public int Index;
		public EType Type;
		public string Text;
		public int LevelMax;
		public float Stat;
		public int Price;
	}

	public List<Param> m_list = new List<Param>();
}

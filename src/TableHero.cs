/*
 * Hero table: the hero view and its base stats. Hp, Atk and Def grow by HpUp, AtkUp and DefUp per
 * level above 1 (see Func.GetPlayer*); CriRate and Evade are percents.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableHero
{
	[Serializable]
	public class Param
	{
		public int Index;
		public string Prefab;
		public int Hp;
		public int HpUp;
		public int Atk;
		public int AtkUp;
		public int Def;
		public int DefUp;
		public int CriRate;
		public float CriPower;
		public int Evade;
		public float MoveSpeed;
	}

	public List<Param> m_list = new List<Param>();

	public Param Find(int index)
	{
		return m_list.Find(param => param.Index == index);
	}
}

/*
 * Pet table: pets of grades 1 to AppDef.PET_MAX_GRADE with their caps and base stats (level and
 * enchant raise them in Func.GetPet*). GetGradeList serves the gacha and the mix.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TablePet
{
	[Serializable]
	public class Param
	{
		public int Index;
		public int Grade;
		public string Prefab;
		public string Icon;
		public int MaxLevel;
		public int MaxEnchant;
		public int Hp;
		public int Atk;
		public int Def;
		public int CriRate;
		public float CriPower;
		public int EvadeRate;
		public float MoveSpeed;
	}

	public List<Param> m_list = new List<Param>();

	public Param Find(int index)
	{
		return m_list.Find(param => param.Index == index);
	}

	public List<Param> GetGradeList(int grade)
	{
		return m_list.FindAll(param => param.Grade == grade);
	}
}

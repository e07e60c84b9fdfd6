/*
 * Weapon table: weapons of grades 1 to AppDef.WEAPON_MAX_GRADE. Atk is the hero's bonus and PetAtk
 * the pets' bonus while equipped (level and enchant raise both in Func); CriRate and EvadeRate are
 * percents added to the hero's.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableWeapon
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
		public int Atk;
		public int CriRate;
		public int EvadeRate;
		public int PetAtk;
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

/*
 * Skill table: the hero's skills "Skill1".."Skill4" (Index = GuiPlayerSkill slot). Each level adds
 * Atk to the skill's power; an upgrade from level L costs Price * (L + 1) gold. CoolTime is in
 * seconds.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableSkill
{
	[Serializable]
	public class Param
	{
		public int Index;
		public string Name;
		public string Image;
		public int LevelMax;
		public int Atk;
		public int Price;
		public float CoolTime;
	}

	public List<Param> m_list = new List<Param>();

	public Param Find(string name)
	{
		return m_list.Find(param => param.Name == name);
	}
}

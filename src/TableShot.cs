/*
 * Shot table: projectiles by name, fired DelayFrame frames into a skill, flying Direct (straight
 * ahead) or Homing at Speed for at most LifeTime seconds.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableShot
{
	[Serializable]
	public class Param
	{
		public string Name;
		public Shot.EType Type;
		public float DelayFrame;
		public string Prefab;
		public float Speed;
		public float LifeTime;
	}

	public List<Param> m_list = new List<Param>();

	public Param Find(string name)
	{
		return m_list.Find(param => param.Name == name);
	}
}

/*
 * Effect table: effect views by name ("Hit", "Death", "Skill"), shown DelayFrame frames into an
 * attack and removed after LifeTime seconds.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableEffect
{
	[Serializable]
	public class Param
	{
		public string Name;
		public float DelayFrame;
		public string Prefab;
		public float LifeTime;
	}

	public List<Param> m_list = new List<Param>();

	/// <summary>
	/// Null for an empty or unknown name, since FSM rows may leave HitEffect empty.
	/// </summary>
	public Param FindEffect(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		return m_list.Find(param => param.Name == name);
	}
}

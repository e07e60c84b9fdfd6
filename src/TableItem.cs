/*
 * Drop table: what a killed monster may drop. "GoldDrop" pays Value gold per pickup, "BlueDrop"
 * Value blue stones; DropRate is the percent chance.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableItem
{
	[Serializable]
	public class Param
	{
		public string Name;
		public float DropRate;
		public string Prefab;
		public int Value;
	}

	public List<Param> m_list = new List<Param>();

	public Param Find(string name)
	{
		return m_list.Find(param => param.Name == name);
	}
}

/*
 * Equipment table: the gold upgrades of GuiItem. Weapon rows (Index 0, 1, ...) add Stat attack per
 * level and armor rows (Index 100, 101, ...) Stat defence; a row unlocks when the one before it
 * reaches its LevelMax. An upgrade from level L costs Price * (L + 1) gold.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableEquipment
{
	// Used as list indices by GuiItem: Weapon must stay 0 and Armor 1.
	public enum EType
	{
		Weapon,
		Armor,
	}

	[Serializable]
	public class Param
	{
		public int Index;
		public EType Type;
		public string Text;
		public string Image;
		public int LevelMax;
		public int Stat;
		public int Price;
	}

	public List<Param> m_list = new List<Param>();

	public Param Find(int index)
	{
		return m_list.Find(param => param.Index == index);
	}
}

/*
 * Tip table: the text keys GuiTip cycles through.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableTip
{
	[Serializable]
	public class Param
	{
		public int Index;
		public string Text;
	}

	public List<Param> m_list = new List<Param>();
}

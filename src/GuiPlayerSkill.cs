/*
 * Skill bar that sends taps on buttons named BtnSkill_1 to BtnSkill_4 to the player's skills 1 to
 * 4. It also lets callers start and check each slot's cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiPlayerSkill : SingletonMono<GuiPlayerSkill> 
{
	[SerializeField] private List<GuiPlayerSkill_Slot> m_skillSlot = new List<GuiPlayerSkill_Slot>();

	public void PlayCoolTime(int slot, float coolTime)
	{
		// Slot numbers start at 1, so slot 1 uses m_skillSlot[0]. A slot past the end of the list
		// is ignored, and IsCoolTime reports false for it.
		if(m_skillSlot.Count > slot-1)
		{
			m_skillSlot[slot-1].Play( coolTime );
		}
	}

	public bool IsCoolTime(int slot)
	{
		if(m_skillSlot.Count > slot-1)
		{
			return m_skillSlot[slot-1].IsCoolTime();
		}
		return false;
	}

	public void OnButton_Skill(GameObject obj)
	{
		Player player = SingletonMono<UnitManager>.Instance.Player;
		if(player != null)
		{
			if(obj.name.Equals("BtnSkill_1"))
			{
				player.UseSkill( 1 );
			}
			else if(obj.name.Equals("BtnSkill_2"))
			{
				player.UseSkill( 2 );
			}
			else if(obj.name.Equals("BtnSkill_3"))
			{
				player.UseSkill( 3 );
			}
			else if(obj.name.Equals("BtnSkill_4"))
			{
				player.UseSkill( 4 );
			}
		}
	}
}

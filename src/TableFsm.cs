/*
 * FSM table: the timing of every attack and skill. A row belongs to the unit whose object name is
 * Name ("Hero", "Goblin", ...) and to the attack AttackName ("Attack1".."Attack3", "Skill1"..);
 * frames are at AppDef.ANI_FRAME_RATE. An attack may have several rows, each able to switch a hit
 * collider (a child of the unit's "Collider") on for its frame window; row 0 also gives the
 * length, lunge, trail, effect, shot, sounds, damage rate, shake and knockback.
 * m_listMap groups the rows as [Name]["Attack"|"Skill"][AttackName] (names containing "Attack"
 * are attacks, the rest skills, the rule Player and Monster use).
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableFsm
{
	[Serializable]
	public class Param
	{
		public string Name;
		public string AttackName;
		public int Frame;
		public int MoveStartFrame;
		public int MoveEndFrame;
		public float MoveSpeed;
		public bool IsTrail;
		public string Effect;
		public string Shot;
		public string Collider;
		public int ColliderStartFrame;
		public int ColliderEndFrame;
		public int SoundFrame;
		public string Sound;
		public string Voice;
		public float DamageRate;
		public string HitEffect;
		public string HitSound;
		public float ShakeDelayTime;
		public float ShakeLifeTime;
		public float ShakeAmount;
		public float KnockBackSpeed;
		public float KnockBackTime;
	}

	public List<Param> m_list = new List<Param>();

	[NonSerialized]
	public Dictionary<string, Dictionary<string, Dictionary<string, List<Param>>>> m_listMap = new Dictionary<string, Dictionary<string, Dictionary<string, List<Param>>>>();

	public void BuildMap()
	{
		m_listMap = new Dictionary<string, Dictionary<string, Dictionary<string, List<Param>>>>();
		foreach (Param param in m_list)
		{
			string state = param.AttackName.Contains("Attack") ? "Attack" : "Skill";

			Dictionary<string, Dictionary<string, List<Param>>> unitMap;
			if (!m_listMap.TryGetValue(param.Name, out unitMap))
			{
				unitMap = new Dictionary<string, Dictionary<string, List<Param>>>();
				m_listMap.Add(param.Name, unitMap);
			}

			Dictionary<string, List<Param>> stateMap;
			if (!unitMap.TryGetValue(state, out stateMap))
			{
				stateMap = new Dictionary<string, List<Param>>();
				unitMap.Add(state, stateMap);
			}

			List<Param> rows;
			if (!stateMap.TryGetValue(param.AttackName, out rows))
			{
				rows = new List<Param>();
				stateMap.Add(param.AttackName, rows);
			}
			rows.Add(param);
		}
	}
}

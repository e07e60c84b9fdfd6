/*
 * Shows one table weapon's base stats at level 1 and spawns its model, opened from a catalogue
 * cell. Unlike GuiWeaponInfo it reads only the table row, so attack, crit, evade and pet attack
 * are the table's base values, and it offers no actions.
 */
using UnityEngine;

public class GuiWeaponListInfo : SingletonUi<GuiWeaponListInfo>
{
	[SerializeField]
	private UILabel		m_labelGrade	= null;

	[SerializeField]
	private UILabel		m_labelLevel	= null;

	[SerializeField]
	private UILabel		m_labelStat		= null;

	[SerializeField]
	private Transform	m_spawn			= null;

	private GameObject	m_weapon		= null;
	private TableWeapon.Param m_weaponData	= null;

	public override void Open()
	{
		base.Open();
	}

	public override void Close()
	{
		base.Close();
	}

	public void SetData(TableWeapon.Param weaponData)
	{
		m_weaponData = weaponData;

		// The previous model is destroyed before the new one is spawned, so only one sits under
		// m_spawn.
		if (m_weapon != null) {
			DestroyImmediate(m_weapon);
			m_weapon = null;
		}

		m_labelGrade.gameObject.SetActive(true);
		m_labelGrade.text = Func.GradeToString(m_weaponData.Grade);
		// Level is shown as 1 of the max, e.g. LV.1/10, since no owned copy is involved.
		m_labelLevel.text = string.Format("LV.{0}/{1}", 1, m_weaponData.MaxLevel);

		string text = TableMgr.Instance.m_tableText.GetText("stat_grade") + " " + Func.GradeToString(m_weaponData.Grade) + "\n";
		text += TableMgr.Instance.m_tableText.GetText("stat_atk") + " " + m_weaponData.Atk + "\n";
		text += TableMgr.Instance.m_tableText.GetText("stat_cri_rate") + " " + m_weaponData.CriRate + "%\n";
		text += TableMgr.Instance.m_tableText.GetText("stat_evade_rate") + " " + m_weaponData.EvadeRate + "%\n";
		text += TableMgr.Instance.m_tableText.GetText("stat_pet_atk") + " +" + m_weaponData.PetAtk;
		m_labelStat.text = text;

		// The clone is placed at the spawn point with reset local position, rotation and scale.
		GameObject prefab = SingletonMono<AssetBundleMgr>.Instance.Load(m_weaponData.Prefab, typeof(GameObject)) as GameObject;
		GameObject obj = GameObject.Instantiate(prefab);
		if (obj != null) {
			obj.name = prefab.name;
			obj.SetActive(true);
			obj.transform.parent = m_spawn;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
			m_weapon = obj;
		}
	}
}

/*
 * Grade-up panel for an owned weapon: a weapon at its max level, not equipped and below
 * WEAPON_MAX_GRADE is traded, for blue stones, for a random table weapon one grade higher at level
 * 1. GuiWeaponInfo calls Open, Clear and SetDataDest; SetDataDest stores the weapon and Refresh,
 * through the private SetData, fills labels and spawns the model. OnButton_Upgrade removes the old
 * weapon from the user's list, Summon adds the new one and shows it in GuiWeaponGachaResult, then
 * this panel and GuiWeaponInfo close.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiWeaponUpgrade : SingletonUi<GuiWeaponUpgrade>
{
	[SerializeField]
	private UILabel		m_labelGrade		= null;

	[SerializeField]
	private UILabel		m_labelEnchant		= null;

	[SerializeField]
	private UILabel		m_labelLevel		= null;

	[SerializeField]
	private GameObject	m_objLocked			= null;

	[SerializeField]
	private Transform	m_weaponSpawn		= null;

	[SerializeField]
	private UILabel		m_labelPrice		= null;

	/// <summary>
	/// Set by SetDataDest and set to null by Clear or by a successful upgrade.
	/// </summary>
	private WeaponData	m_userWeaponData	= null;
	private TableWeapon.Param		m_weaponData		= null;

	private UnityEngine.GameObject			m_weapon			= null;

	public override void Open()
	{
		base.Open();
	}

	public override void Close()
	{
		base.Close();
	}

	public void SetDataDest(WeaponData userWeaponData)
	{
		m_userWeaponData = userWeaponData;
		Refresh();
	}

	/// <summary>
	/// Stores the table row in m_weaponData, which Refresh then reads for the max level, and
	/// replaces any spawned model.
	/// </summary>
	private void SetData(WeaponData userWeaponData)
	{
		m_weaponData = TableMgr.Instance.m_tableWeapon.Find(userWeaponData.index);

		m_labelGrade.gameObject.SetActive(true);
		m_labelGrade.text = Func.GradeToString(m_weaponData.Grade);

		if (m_weapon != null) {
			DestroyImmediate(m_weapon);
			m_weapon = null;
		}

		GameObject prefab = SingletonMono<AssetBundleMgr>.Instance.Load(m_weaponData.Prefab, typeof(GameObject)) as GameObject;
		GameObject obj = GameObject.Instantiate(prefab);
		if (obj != null) {
			obj.name = prefab.name;
			obj.SetActive(true);
			obj.transform.parent = m_weaponSpawn;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
			m_weapon = obj;
		}
	}

	public void Clear()
	{
		m_userWeaponData = null;
	}

	public void Refresh()
	{
		// After Clear this does nothing, so labels stay as they were until SetDataDest supplies a
		// weapon.
		if (m_userWeaponData != null) {
			SetData(m_userWeaponData);

			TableWeapon.Param weaponData = TableMgr.Instance.m_tableWeapon.Find(m_userWeaponData.index);
			// The price comes from the current grade, matching what OnButton_Upgrade charges.
			int price = Func.WeaponGradeToUpgradePrice(weaponData.Grade);
			m_labelPrice.text = price.ToString();

			m_labelGrade.gameObject.SetActive(true);
			m_labelLevel.gameObject.SetActive(true);

			m_objLocked.SetActive(m_userWeaponData.locked);

			m_labelLevel.text = string.Format("LV.{0}/{1}", m_userWeaponData.level, m_weaponData.MaxLevel);
			m_labelGrade.text = Func.GradeToString(m_weaponData.Grade);
		}
	}

	/// <summary>
	/// 강화버튼
	/// </summary>
	public void OnButton_Upgrade()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();

		// 최대레벨 체크
		TableWeapon.Param weaponData = TableMgr.Instance.m_tableWeapon.Find(m_userWeaponData.index);
		// Checks run in order: top grade, full level, equipped, then funds; each failure shows a
		// message and spends nothing.
		if (weaponData.Grade >= AppDef.WEAPON_MAX_GRADE) {
			string text = TableMgr.Instance.m_tableText.GetText("pet_grade_max");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
			return;
		}

		// 완전체 해야지만 강화 가능
		if (weaponData.MaxLevel > m_userWeaponData.level) {
			// The upgrade needs the level to be at least MaxLevel.
			string text = TableMgr.Instance.m_tableText.GetText("pet_not_max_level");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
			return;
		}

		if (m_userWeaponData.equip > 0) {
			string text = TableMgr.Instance.m_tableText.GetText("weapon_equip_upgrade");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
			return;
		}

		int price = Func.WeaponGradeToUpgradePrice(weaponData.Grade);

		// bluestone 체크
		if (price > Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone) {
			string text = TableMgr.Instance.m_tableText.GetText("shop_not_bluestone");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
			return;
		}

		// Stones are spent before the old weapon is removed and the new one created.
		Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone -= price;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();

		// 레벨 1, 엔챈트 0 인것으로 다음 등급 무기 뽑기
		if (Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Contains(m_userWeaponData)) {
			// The grade was already read into weaponData, so clearing m_userWeaponData here does
			// not affect the Summon call.
			Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Remove(m_userWeaponData);
			m_userWeaponData = null;
		}

		// E.g. a grade 3 weapon summons from the grade 4 list.
		Summon(weaponData.Grade + 1);

		SingletonUi<GuiWeapon>.Instance.Refresh();
		Close();

		// GuiWeaponInfo closes as well because the weapon it showed has left the list.
		SingletonUi<GuiWeaponInfo>.Instance.Close();
	}

	private void Summon(int grade)
	{
		TableWeapon.Param weaponData = null;
		List<TableWeapon.Param> list = null;

		// Only grades 2 to 7 map to a table list; any other grade returns with nothing added.
		switch (grade) {
		case 2:
			list = TableMgr.Instance.m_tableWeapon.GetGradeList(2);
			break;
		case 3:
			list = TableMgr.Instance.m_tableWeapon.GetGradeList(3);
			break;
		case 4:
			list = TableMgr.Instance.m_tableWeapon.GetGradeList(4);
			break;
		case 5:
			list = TableMgr.Instance.m_tableWeapon.GetGradeList(5);
			break;
		case 6:
			list = TableMgr.Instance.m_tableWeapon.GetGradeList(6);
			break;
		case 7:
			list = TableMgr.Instance.m_tableWeapon.GetGradeList(7);
			break;
		default:
			return;
		}

		if (list.Count == 0) {
			return;
		}


		// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
		// Count-1 with each row equally likely.
		int random = Random.Range(0, list.Count);
		weaponData = list[random];

		if (weaponData != null) {
			SingletonUi<GuiWeaponGachaResult>.Instance.Open();
			SingletonUi<GuiWeaponGachaResult>.Instance.SetData(weaponData);
		}

		// The new owned weapon starts at level 1, enchant 0 and unequipped, and is appended to the
		// user's list.
		WeaponData data = new WeaponData();
		if (data != null) {
			data.index = weaponData.Index;
			data.level = 1;
			data.enchant = 0;
			data.equip = 0;

			Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Add(data);
		}
	}
}

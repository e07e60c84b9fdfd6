/*
 * Shows one owned weapon's details and carries out the actions on it: equip or unequip, lock or
 * unlock, level-up paid in blue stones, sale for gold, and batch sale of the free weapons of one
 * grade. SetData must run first: it stores the owned WeaponData, looks up its table row, sets the
 * toggle buttons, calls Refresh for the labels and spawns the weapon's prefab under m_spawn. The
 * button handlers change the shared WeaponData or the user's weaponDataList directly, then redraw
 * GuiWeapon and, where currency changed, GuiMenu. Sale confirmations go through GuiMsgBox, which
 * is handed this gameObject and the method name funcSell or funcSellGrade.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiWeaponInfo : SingletonUi<GuiWeaponInfo>
{
	[SerializeField]
	private UILabel	m_labelLevel		= null;
	[SerializeField]
	private UISprite m_labelExp			= null;
	[SerializeField]
	private UILabel	m_labelGrade		= null;
	[SerializeField]
	private UILabel	m_labelEnchant		= null;
	[SerializeField]
	private UILabel	m_labelStat			= null;
	[SerializeField]
	private UILabel m_labelLevelUpPrice = null;

	[SerializeField]
	private GameObject	m_objLocked			= null;
	[SerializeField]
	private Transform	m_spawn				= null;

	[SerializeField]
	private GameObject	m_btnTeamIn			= null;
	[SerializeField]
	private GameObject	m_btnTeamOut		= null;

	[SerializeField]
	private GameObject	m_btnLocked			= null;
	[SerializeField]
	private GameObject	m_btnUnLocked		= null;

	[SerializeField]
	private UILabel		m_labelSellGrade	= null;

	/// <summary>
	/// Spawned model of the current weapon; SetData destroys it before spawning the next one, so
	/// only one sits under m_spawn.
	/// </summary>
	private GameObject	m_weapon			= null;
	/// <summary>
	/// Owned weapon being shown; it is the same object held in the user's weaponDataList, so edits
	/// through it change the user's data.
	/// </summary>
	private WeaponData	m_userWeaponData		= null;

	/// <summary>
	/// Table row found by m_userWeaponData.index, giving grade, max level, crit rate and prefab.
	/// </summary>
	private TableWeapon.Param m_weaponData		= null;

	public override void Open()
	{
		base.Open();
	}

	public override void Close()
	{
		base.Close();
	}

	public void SetData(WeaponData userWeaponData)
	{
		m_userWeaponData = userWeaponData;
		// If no table row matches the index, SetData returns here and leaves buttons, labels and
		// model as the previous call set them.
		m_weaponData = TableMgr.Instance.m_tableWeapon.Find(m_userWeaponData.index);
		if (m_weaponData == null) {
			return;
		}

		// 메인 슬롯에 팀인, 팀아웃 구분 시작
		m_btnTeamIn.SetActive(false);
		m_btnTeamOut.SetActive(false);

		// Any equip value above zero counts as equipped, which shows only Team Out; otherwise only
		// Team In is shown.
		if (userWeaponData.equip > 0) {
			m_btnTeamOut.SetActive(true);
		}
		else {
			m_btnTeamIn.SetActive(true);
		}
		// 메인 슬롯에 팀인, 팀아웃 구분 끝

		m_objLocked.SetActive(false);
		m_btnLocked.SetActive(false);
		m_btnUnLocked.SetActive(false);

		// A locked weapon shows the lock mark and the Unlock button; an unlocked one shows only
		// the Lock button.
		if (userWeaponData.locked) {
			m_objLocked.SetActive(true);
			m_btnUnLocked.SetActive(true);
		}
		else {
			m_btnLocked.SetActive(true);
		}

		string text = TableMgr.Instance.m_tableText.GetText("pet_info_sell_grade");
		// The text entry is a format string whose {0} receives this weapon's grade name for the
		// batch-sell button.
		m_labelSellGrade.text = string.Format(text, Func.GradeToString(m_weaponData.Grade));

		m_labelGrade.gameObject.SetActive(true);
		m_labelLevel.gameObject.SetActive(true);
		// Refresh reads both m_userWeaponData and m_weaponData, so it must run after both are set
		// above.
		Refresh();

		if (m_weapon != null) {
			DestroyImmediate(m_weapon);
			m_weapon = null;
		}

		// The clone is parented to m_spawn and given zero local position, identity rotation and
		// unit scale, so it sits at the spawn point whatever the prefab's own transform.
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

	public void Refresh()
	{
		// Shows e.g. LV.3/10 for level 3 of a weapon with max level 10; the exp bar is always set
		// empty here.
		m_labelLevel.text = string.Format("LV.{0}/{1}", m_userWeaponData.level, m_weaponData.MaxLevel);
		m_labelExp.fillAmount = 0.0f;

		// 등급
		m_labelGrade.text = Func.GradeToString(m_weaponData.Grade);

		// 레벨, 등급업 비용
		int levelUpPrice = Func.WeaponGradeToLevelUp(m_weaponData.Grade);
		// The level-up cost starts at the grade's base price and only at or above WEAPON_MAX_GRADE
		// grows by 100 per level past 1, e.g. level 4 adds 300. OnButton_LevelUp repeats this
		// formula, so the two must change together.
		if (m_weaponData.Grade >= AppDef.WEAPON_MAX_GRADE) {
			if (m_userWeaponData.level > 0) {
				levelUpPrice += ((m_userWeaponData.level - 1) * 100);
			}
		}
		m_labelLevelUpPrice.text = levelUpPrice.ToString();

		// 플레이어 추가 공격력
		string text = TableMgr.Instance.m_tableText.GetText("stat_grade") + " " + Func.GradeToString(m_weaponData.Grade) + "\n";
		// Attack and pet attack are computed by Func from the owned weapon data, while crit rate
		// is taken unchanged from the table row.
		text += TableMgr.Instance.m_tableText.GetText("stat_atk") + " " + Func.GetWeaponAtk(m_userWeaponData) + "\n";
		text += TableMgr.Instance.m_tableText.GetText("stat_cri_rate") + " " + m_weaponData.CriRate + "%\n";
		text += TableMgr.Instance.m_tableText.GetText("stat_pet_atk") + " +" + Func.GetWeaponPetAtk(m_userWeaponData);
		
		m_labelStat.text = text;
	}

	public void OnButton_TeamIn()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}

		// The equip flag is set on the shared data before GuiWeapon is given this weapon and
		// redrawn; the panel then closes.
		m_userWeaponData.equip = 1;

		SingletonUi<GuiWeapon>.Instance.SetData(m_userWeaponData);
		SingletonUi<GuiWeapon>.Instance.Refresh();
		Close();
	}

	public void OnButton_TeamOut()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}

		m_userWeaponData.equip = 0;

		// GuiWeapon is given null instead of this weapon before it redraws.
		SingletonUi<GuiWeapon>.Instance.SetData(null);
		SingletonUi<GuiWeapon>.Instance.Refresh();
		Close();
	}

	public void OnButton_LevelUp()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}

		// 최대레벨 체크
		if (m_userWeaponData.level >= m_weaponData.MaxLevel) {
			// At max level a message box is shown and no stones are spent.
			string text = TableMgr.Instance.m_tableText.GetText("pet_levelup_max");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
			return;
		}

		// 골드 체크
		int levelUpPrice = Func.WeaponGradeToLevelUp(m_weaponData.Grade);
		// Same cost formula as Refresh; a cost equal to the balance passes the check below and
		// leaves zero stones.
		if (m_weaponData.Grade >= AppDef.WEAPON_MAX_GRADE) {
			if (m_userWeaponData.level > 0) {
				levelUpPrice += ((m_userWeaponData.level - 1) * 100);
			}
		}
		if (levelUpPrice > Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone) {
			string text = TableMgr.Instance.m_tableText.GetText("shop_not_bluestone");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
			return;
		}

		// Stones are taken before the level rises; no cap check is needed here because the
		// max-level test above already returned at the cap.
		Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone -= levelUpPrice;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();

		// 업그레이드 성공
		m_userWeaponData.level++;

		// 새로고침
		Refresh();
		
		// GuiWeapon redraws so its grid cell shows the new level.
		SingletonUi<GuiWeapon>.Instance.Refresh();
	}

	public void OnButton_Enchant()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}

		// Open runs before Clear and SetDataDest, so the enchant panel is shown and then filled
		// with this weapon.
		SingletonUi<GuiWeaponEnchant>.Instance.Open();
		SingletonUi<GuiWeaponEnchant>.Instance.Clear();
		SingletonUi<GuiWeaponEnchant>.Instance.SetDataDest(m_userWeaponData);
	}

	public void OnButton_Mix()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}
	}

	public void OnButton_Upgrade()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}

		SingletonUi<GuiWeaponUpgrade>.Instance.Open();
		SingletonUi<GuiWeaponUpgrade>.Instance.Clear();
		SingletonUi<GuiWeaponUpgrade>.Instance.SetDataDest(m_userWeaponData);
	}

	public void OnButton_Sell()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}

		string text;
		// Equipped weapons are refused first, then locked ones; only when both checks pass is the
		// confirm box opened.
		if (m_userWeaponData.equip > 0) {
			text = TableMgr.Instance.m_tableText.GetText("weapon_equip_upgrade");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
			return;
		}

		if (m_userWeaponData.locked) {
			text = TableMgr.Instance.m_tableText.GetText("pet_info_sell_lock");
			SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty);
			return;
		}

		TableWeapon.Param weaponData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find(m_userWeaponData.index);
		// The sale price depends only on grade, not on level or enchant.
		int gold = Func.GradeToPrice(weaponData.Grade);

		string temp = TableMgr.Instance.m_tableText.GetText("pet_info_sell");
		text = string.Format(temp, Func.ConvertGold(gold.ToString()));

		// The box receives this gameObject and the method name funcSell; nothing is sold until
		// funcSell runs.
		SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.OkCancel, gameObject, "funcSell", string.Empty);
	}

	// 판매
	private void funcSell()
	{
		if (m_userWeaponData == null) {
			return;
		}

		// The Contains check keeps a weapon already gone from the list from being paid for; the
		// panel closes before the gold is added.
		if (Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Contains(m_userWeaponData)) {
			Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Remove(m_userWeaponData);
			SingletonUi<GuiWeapon>.Instance.Refresh();
			Close();

			// The table row is looked up again from the index, which m_userWeaponData still holds
			// after its removal from the list.
			TableWeapon.Param weaponData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find(m_userWeaponData.index);
			int gold = Func.GradeToPrice(weaponData.Grade);
			Singleton<UserDataMgr>.Instance.Gold += gold;

			SingletonUi<GuiMenu>.Instance.RefreshUserData();
		}
	}
	/// <summary>
	/// Lock and Unlock only flip the flag and the three lock widgets; GuiWeapon is redrawn so its
	/// grid shows the lock mark.
	/// </summary>
	public void OnButton_Locked()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}

		m_userWeaponData.locked = true;

		SingletonUi<GuiWeapon>.Instance.Refresh();
		m_objLocked.SetActive(m_userWeaponData.locked);
		m_btnLocked.SetActive(false);
		m_btnUnLocked.SetActive(true);
	}

	public void OnButton_UnLocked()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}

		m_userWeaponData.locked = false;

		SingletonUi<GuiWeapon>.Instance.Refresh();
		m_objLocked.SetActive(m_userWeaponData.locked);
		m_btnLocked.SetActive(true);
		m_btnUnLocked.SetActive(false);
	}

	/// <summary>
	/// Batch sale preview: counts weapons in the user's list that share this weapon's grade and are
	/// neither equipped nor locked, this one included if it qualifies, and sums their grade price.
	/// E.g. three such weapons at a grade price of 50 give count 3 and 150 gold.
	/// </summary>
	public void OnButton_SellGrade()
	{
		Singleton<GuiMgr>.Instance.Button_Sound();
		if (m_userWeaponData == null) {
			return;
		}

		TableWeapon.Param weaponData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find(m_userWeaponData.index);

		int gold = 0;
		int count = 0;
		for (int i = 0; i < Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Count; i++) {
			WeaponData data = Singleton<UserDataMgr>.Instance.m_db.weaponDataList[i];
			TableWeapon.Param tableData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find(data.index);

			if (data.equip > 0) {
				continue;
			}

			if (data.locked) {
				continue;
			}

			if (tableData.Grade != weaponData.Grade) {
				continue;
			}

			// Uses the shown weapon's grade, which equals tableData.Grade once the filter above
			// has passed.
			gold += Func.GradeToPrice(weaponData.Grade);
			count++;
		}

		string temp = TableMgr.Instance.m_tableText.GetText("pet_info_sell_grade_msgbox");
		string text = string.Format(temp, Func.GradeToString(weaponData.Grade), count, Func.ConvertGold(gold.ToString()));

		SingletonUi<GuiMsgBox>.Instance.Open(text, GuiMsgBox.EType.OkCancel, gameObject, "funcSellGrade", string.Empty);
	}

	// 일괄 판매
	private void funcSellGrade()
	{
		if (m_userWeaponData == null) {
			return;
		}

		// The same filter as OnButton_SellGrade runs again here, so the sale uses the list as it
		// stands at confirmation, not the preview's numbers.
		TableWeapon.Param weaponData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find(m_userWeaponData.index);

		int gold = 0;
		// Matches are collected first and removed in a second loop, because removing from
		// weaponDataList while indexing through it would shift entries past the loop index.
		List<WeaponData> list = new List<WeaponData>();

		list.Clear();
		for (int i = 0; i < Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Count; i++) {
			WeaponData data = Singleton<UserDataMgr>.Instance.m_db.weaponDataList[i];
			TableWeapon.Param tableData = SingletonMono<TableMgr>.Instance.m_tableWeapon.Find(data.index);

			if (data.equip > 0) {
				continue;
			}

			if (data.locked) {
				continue;
			}

			if (tableData.Grade != weaponData.Grade) {
				continue;
			}

			list.Add(data);
			gold += Func.GradeToPrice(weaponData.Grade);
		}

		for (int i = 0; i < list.Count; i++) {
			WeaponData data = list[i];
			if (Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Contains(data)) {
				Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Remove(data);
			}
		}

		list.Clear();
		SingletonUi<GuiWeapon>.Instance.Refresh();
		// The panel closes before the gold is credited; GuiMenu then redraws the totals.
		Close();

		Singleton<UserDataMgr>.Instance.Gold += gold;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();
	}
}

/*
 * Holds every data table. Awake reads each one from the text asset "Table/<Name>", a JSON object
 * {"m_list":[...]} of rows, and the FSM table then builds its lookup map.
 */
using UnityEngine;

/// <summary>
/// Each table is filled once in Awake, so callers reading them through
/// SingletonMono&lt;TableMgr&gt;.Instance see them after this object has woken. Load turns a text
/// asset into a table with JsonUtility. The FSM table alone needs a second step right after
/// loading.
/// </summary>
public class TableMgr : SingletonMono<TableMgr>
{
	public TableText m_tableText;
	public TableGame m_tableGame;
	public TableHero m_tableHero;
	public TableMonster m_tableMonster;
	public TablePet m_tablePet;
	public TableWeapon m_tableWeapon;
	public TableEquipment m_tableEquipment;
	public TableSkill m_tableSkill;
	public TableStat m_tableStat;
	public TableShop m_tableShop;
	public TableMission m_tableMission;
	public TableTip m_tableTip;
	public TableFsm m_tableFsm;
	public TableEffect m_tableEffect;
	public TableShot m_tableShot;
	public TableItem m_tableItem;

	void Awake()
	{
		m_tableText = Load<TableText>("Text");
		m_tableGame = Load<TableGame>("Game");
		m_tableHero = Load<TableHero>("Hero");
		m_tableMonster = Load<TableMonster>("Monster");
		m_tablePet = Load<TablePet>("Pet");
		m_tableWeapon = Load<TableWeapon>("Weapon");
		m_tableEquipment = Load<TableEquipment>("Equipment");
		m_tableSkill = Load<TableSkill>("Skill");
		m_tableStat = Load<TableStat>("Stat");
		m_tableShop = Load<TableShop>("Shop");
		m_tableMission = Load<TableMission>("Mission");
		m_tableTip = Load<TableTip>("Tip");
		m_tableFsm = Load<TableFsm>("Fsm");
		// m_listMap is NonSerialized, so the JSON does not fill it. BuildMap regroups the rows of
		// m_list that were just loaded.
		m_tableFsm.BuildMap();
		m_tableEffect = Load<TableEffect>("Effect");
		m_tableShot = Load<TableShot>("Shot");
		m_tableItem = Load<TableItem>("Item");
	}

	private T Load<T>(string name)
	{
		// A missing asset leaves asset null, and reading its text then throws, which ends Awake
		// before the later tables load.
		TextAsset asset = Resources.Load<TextAsset>("Table/" + name);
		return JsonUtility.FromJson<T>(asset.text);
	}
}

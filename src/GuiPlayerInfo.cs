/*
 * Hero stats window with a 3D preview. Opening and closing it shows and hides the stage menu.
 * SetData replaces the preview model with the given hero's prefab and writes a stat sheet that
 * adds hero base values to item and weapon bonuses taken from Func.
 */
using UnityEngine;

public class GuiPlayerInfo : SingletonUi<GuiPlayerInfo> 
{
	[SerializeField] private UILabel m_labelStat;
	[SerializeField] private Transform m_spawn;

	private Player m_player = null;

	public override void Open()
	{
		base.Open();

		SingletonMono<StageMgr>.Instance.ShowMenu( true );
	}

	public override void Close()
	{
		base.Close();

		SingletonMono<StageMgr>.Instance.ShowMenu( false );
	}

	public void SetData(TableHero.Param heroData)
	{
		// Only one preview hero exists, so the previous instance is destroyed before the next one
		// loads.
		if(m_player != null)
		{
			DestroyImmediate( m_player.gameObject );
			m_player = null;
		}

		GameObject obj = SingletonMono<AssetBundleMgr>.Instance.Load(heroData.Prefab, typeof(GameObject)) as GameObject;
		GameObject newObject = GameObject.Instantiate( obj );
		if(newObject != null)
		{
			Player player = newObject.GetComponent<Player>();

			newObject.name = obj.name;
			player.gameObject.SetActive(true);
			player.gameObject.transform.parent = m_spawn;
			player.gameObject.transform.localPosition = Vector3.zero;
			player.gameObject.transform.localRotation = Quaternion.identity;
			player.gameObject.transform.localScale = Vector3.one;
			// HeroData is assigned before RefreshWeapon runs on the new instance.
			player.HeroData = heroData;
			player.RefreshWeapon();

			m_player = player;
		}

		int level = Singleton<UserDataMgr>.Instance.m_db.userInfo.level;
		// Attack sums hero, item and weapon attack, while defence has no weapon part.
		int atk = Func.GetPlayerAtk( heroData ) + Func.GetItemAtk() + Func.GetWeaponAtk();
		int def = Func.GetPlayerDef( heroData ) + Func.GetItemDef();
		// The critical power shown is total attack plus the hero's critical power, truncated to
		// int. Example: attack 120 with critical power 45.7 shows 165.
		int cri = atk + (int)Func.GetPlayerCriPower( heroData );

		string stat = "LV. " + level + "\n";
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_hp") + " " + Func.GetPlayerHp(heroData) + "\n";
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_atk") + " " + atk + "\n";
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_def") + " " + def + "\n";
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_cri_power") + " " + cri + "\n";
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_cri_rate") + " " + Func.GetPlayerCriRate( heroData ) + "%\n";
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_evade_rate") + " " + Func.GetPlayerEvade( heroData ) + "%\n";
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_move_speed") + " " + Func.GetPlayerMoveSpeed( heroData ) + "\n";
		// Pet attack from the weapon is listed with a plus sign, as a bonus.
		stat += SingletonMono<TableMgr>.Instance.m_tableText.GetText("stat_pet_atk") + " +" + Func.GetWeaponPetAtk();
		m_labelStat.text = stat;
	}

	public void Refresh()
	{
	}
}

/*
 * Sells random weapon draws: one draw for 100 luby, eleven weapons for 1000 luby, or one draw from
 * the lower grade chain for 1000 blueStone. Each button checks the currency and free inventory
 * space, deducts the price and refreshes the menu balance before running a summon routine. The
 * routines pick a grade pool through a chain of percentage rolls and choose a random entry. They
 * add it to the saved weapon list at level 1, refresh the weapon menu and show a result panel.
 * They then save locally and, on Android, push the save to the cloud.
 */
using UnityEngine;
using System.Collections.Generic;

// <summary>
// GuiWeaponGacha
// </summary>
public class GuiWeaponGacha : SingletonUi<GuiWeaponGacha> {
	#region Member Variable
	[SerializeField]
	private UILabel m_labelPrice = null;
	[SerializeField]
	private UILabel m_labelPrice_Bluestone = null;
	#endregion

	#region Member Function
	public override void Open() {
		base.Open();

		// These labels are set on every Open and match the prices charged in OnButton_Summon and
		// OnButton_SummonBluestone.
		m_labelPrice.text = "100";
		m_labelPrice_Bluestone.text = "1000";
	}
	public override void Close() {
		base.Close();
	}
	private void NormalSummon() {
		TableWeapon.Param resultWeapon = null;
		List<TableWeapon.Param> pool = null;

		// 70% = 1~2성
		if( Func.IsPercentRate( 70f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 1 );
		}
		// 50% = 3~4성
		else if( Func.IsPercentRate( 50f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 2 );
		}
		// 30% = 5성
		else if( Func.IsPercentRate( 30f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 3 );
		}
		// 5% = 6성
		else if( Func.IsPercentRate( 5f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 4 );
		}
		// 최저 등급 획득
		else {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 1 );
		}

		// An empty pool ends the draw with nothing added and no save.
		if( pool.Count == 0 ) {
			return;
		}

		// Random.Range with int bounds excludes the upper bound, so index runs from 0 to
		// pool.Count - 1.
		int index = Random.Range( 0, pool.Count );
		resultWeapon = pool[index];

		if( resultWeapon != null ) {
			// 결과창 우선
			SingletonUi<GuiWeaponGachaResult>.Instance.Open();
			SingletonUi<GuiWeaponGachaResult>.Instance.SetData( resultWeapon );
		}

		// 인벤에 등록
		WeaponData userWeaponData = new WeaponData();
		if( userWeaponData != null ) {
			userWeaponData.index = resultWeapon.Index;
			// New weapons start at level 1, with no enchant and unequipped, so GuiWeapon.Refresh
			// does not equip them.
			userWeaponData.level = 1;
			userWeaponData.enchant = 0;
			userWeaponData.equip = 0;
			Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Add( userWeaponData );
			SingletonUi<GuiWeapon>.Instance.Refresh();
		}

		// 저장
		Singleton<UserDataMgr>.Instance.Save();

		// 구글 API 클라우드에 저장
		if( Application.platform == RuntimePlatform.Android ) {
			SingletonMono<AndroidPlayGameMgr>.Instance.SaveToCloud();
		}
	}

	private void SpecialSummon() {
		TableWeapon.Param resultWeapon = null;
		List<TableWeapon.Param> pool = null;

		// 70% 5성
		if( Func.IsPercentRate( 70f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 3 );
		}
		// 50% 6성
		else if( Func.IsPercentRate( 50f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 4 );
		}
		// 40% 7성
		else if( Func.IsPercentRate( 40f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 5 );
		}
		// 30% 8성
		else if( Func.IsPercentRate( 30f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 6 );
		}
		// 3% 9성
		else if( Func.IsPercentRate( 3f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 7 );
		}
		// 최저 등급 획득
		else {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 3 );
		}

		if( pool.Count == 0 ) {
			return;
		}

		int index = Random.Range( 0, pool.Count );
		resultWeapon = pool[index];

		// Here the inventory entry is added only when a table entry was drawn.
		if( resultWeapon != null ) {
			// 결과창 우선
			SingletonUi<GuiWeaponGachaResult>.Instance.Open();
			SingletonUi<GuiWeaponGachaResult>.Instance.SetData( resultWeapon );

			// 인벤에 등록
			WeaponData userWeaponData = new WeaponData();
			if( userWeaponData != null ) {
				userWeaponData.index = resultWeapon.Index;
				userWeaponData.level = 1;
				userWeaponData.enchant = 0;
				userWeaponData.equip = 0;
				Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Add( userWeaponData );
				SingletonUi<GuiWeapon>.Instance.Refresh();
			}
		}

		// 저장
		Singleton<UserDataMgr>.Instance.Save();

		// 구글 API 클라우드에 저장
		if( Application.platform == RuntimePlatform.Android ) {
			SingletonMono<AndroidPlayGameMgr>.Instance.SaveToCloud();
		}
	}

	private void SpecialSummon10() {
		List<WeaponData> resultWeaponList = new List<WeaponData>();
		resultWeaponList.Clear();

		bool haveSpecial = false;
		// Ten rolls use RandomSpecialSummon, then one more weapon is added, so eleven weapons
		// result unless a drawn pool is empty; OnButton_Summon10 checks for room for eleven.
		for( int i = 0; i < 10; i++ ) {
			TableWeapon.Param resultWeapon = RandomSpecialSummon();
			if( resultWeapon != null ) {
				// haveSpecial records whether any of the ten came from a grade 6 entry.
				if( resultWeapon.Grade == 6 ) {
					haveSpecial = true;
				}

				WeaponData userWeaponData = new WeaponData();
				if( userWeaponData != null ) {
					userWeaponData.index = resultWeapon.Index;
					userWeaponData.level = 1;
					userWeaponData.enchant = 0;
					userWeaponData.equip = 0;
					Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Add( userWeaponData );
					resultWeaponList.Add( userWeaponData );
					SingletonUi<GuiWeapon>.Instance.Refresh();
				}
			}
		}

		// 스페셜이 없으면 스페셜 보장
		if( haveSpecial ) {
			TableWeapon.Param resultWeapon = RandomSpecialSummon();

			WeaponData userWeaponData = new WeaponData();
			if( resultWeapon != null ) {
				userWeaponData.index = resultWeapon.Index;
				userWeaponData.level = 1;
				userWeaponData.enchant = 0;
				userWeaponData.equip = 0;
				Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Add( userWeaponData );
				resultWeaponList.Add( userWeaponData );
				SingletonUi<GuiWeapon>.Instance.Refresh();
			}
		}
		else {
			TableWeapon.Param resultWeapon = RandomSSSSummon();

			WeaponData userWeaponData = new WeaponData();
			if( resultWeapon != null ) {
				userWeaponData.index = resultWeapon.Index;
				userWeaponData.level = 1;
				userWeaponData.enchant = 0;
				userWeaponData.equip = 0;
				Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Add( userWeaponData );
				resultWeaponList.Add( userWeaponData );
				SingletonUi<GuiWeapon>.Instance.Refresh();
			}
		}

		// 결과창 표시
		SingletonUi<GuiWeaponGachaResult10>.Instance.Open();
		SingletonUi<GuiWeaponGachaResult10>.Instance.SetData( resultWeaponList );
		// GuiWeaponGachaResult10.SetData reads the list at once and keeps no reference, so
		// clearing it afterwards leaves the shown grid intact.
		resultWeaponList.Clear();

		// 저장
		Singleton<UserDataMgr>.Instance.Save();

		// 구글 API 클라우드에 저장
		if( Application.platform == RuntimePlatform.Android ) {
			SingletonMono<AndroidPlayGameMgr>.Instance.SaveToCloud();
		}
	}
	/// <summary>
	/// Uses SpecialSummon's roll chain but returns the entry instead of storing it, or null when
	/// the chosen pool is empty; the caller adds it to the inventory.
	/// </summary>
	private TableWeapon.Param RandomSpecialSummon() {
		TableWeapon.Param resultWeapon = null;
		List<TableWeapon.Param> pool = null;

		// 70% 5성
		if( Func.IsPercentRate( 70f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 3 );
		}
		// 50% 6성
		else if( Func.IsPercentRate( 50f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 4 );
		}
		// 40% 7성
		else if( Func.IsPercentRate( 40f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 5 );
		}
		// 30% 8성
		else if( Func.IsPercentRate( 30f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 6 );
		}
		// 3% 9성
		else if( Func.IsPercentRate( 3f ) ) {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 7 );
		}
		// 최저 등급 획득
		else {
			pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 3 );
		}

		if( pool.Count == 0 ) {
			return null;
		}

		int index = Random.Range( 0, pool.Count );
		resultWeapon = pool[index];

		return resultWeapon;
	}
	/// <summary>
	/// Draws uniformly from grade 6 only, returning null if that pool is empty.
	/// </summary>
	private TableWeapon.Param RandomSSSSummon() {
		TableWeapon.Param resultWeapon = null;
		List<TableWeapon.Param> pool = null;

		pool = SingletonMono<TableMgr>.Instance.m_tableWeapon.GetGradeList( 6 );

		if( pool.Count == 0 ) {
			return null;
		}

		int index = Random.Range( 0, pool.Count );
		resultWeapon = pool[index];

		return resultWeapon;
	}

	public void OnButton_Summon() {
		Singleton<GuiMgr>.Instance.Button_Sound();

		int price = 100;
		// Every check runs before any deduction, so a refused draw costs nothing.
		if( price > Singleton<UserDataMgr>.Instance.m_db.userInfo.luby ) {
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText( "shop_not_luby" );
			SingletonUi<GuiMsgBox>.Instance.Open( message, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty );
			return;
		}
		// Refuses when the inventory is already full, since each draw adds a weapon.
		if( Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Count >= Singleton<UserDataMgr>.Instance.m_db.weaponInvenSize ) {
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText( "pet_gacha_slot_max" );
			SingletonUi<GuiMsgBox>.Instance.Open( message, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty );
			return;
		}

		Singleton<UserDataMgr>.Instance.m_db.userInfo.luby -= price;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();

		SpecialSummon();
	}
	public void OnButton_Summon10() {
		Singleton<GuiMgr>.Instance.Button_Sound();

		int price = 1000;
		if( price > Singleton<UserDataMgr>.Instance.m_db.userInfo.luby ) {
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText( "shop_not_luby" );
			SingletonUi<GuiMsgBox>.Instance.Open( message, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty );
			return;
		}
		if( Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Count >= Singleton<UserDataMgr>.Instance.m_db.weaponInvenSize ) {
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText( "pet_gacha_slot_max" );
			SingletonUi<GuiMsgBox>.Instance.Open( message, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty );
			return;
		}
		// Eleven weapons are added per ten-draw; with 30 spaces and 20 weapons, 20 + 11 = 31
		// exceeds 30 and the draw is refused.
		if( Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Count + 11 > Singleton<UserDataMgr>.Instance.m_db.weaponInvenSize ) {
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText( "pet_gacha_slot_not_enough" );
			SingletonUi<GuiMsgBox>.Instance.Open( message, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty );
			return;
		}

		Singleton<UserDataMgr>.Instance.m_db.userInfo.luby -= price;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();

		SpecialSummon10();
	}

	public void OnButton_SummonBluestone() {
		Singleton<GuiMgr>.Instance.Button_Sound();

		int price = 1000;
		if( price > Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone ) {
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText( "shop_not_bluestone" );
			SingletonUi<GuiMsgBox>.Instance.Open( message, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty );
			return;
		}
		if( Singleton<UserDataMgr>.Instance.m_db.weaponDataList.Count >= Singleton<UserDataMgr>.Instance.m_db.weaponInvenSize ) {
			string message = SingletonMono<TableMgr>.Instance.m_tableText.GetText( "pet_gacha_slot_max" );
			SingletonUi<GuiMsgBox>.Instance.Open( message, GuiMsgBox.EType.Ok, null, string.Empty, string.Empty );
			return;
		}

		Singleton<UserDataMgr>.Instance.m_db.userInfo.blueStone -= price;
		SingletonUi<GuiMenu>.Instance.RefreshUserData();

		// 소환
		NormalSummon();
	}
	#endregion
}

// The shop's luby, ad and cash rows, the ads around menus, and coupons (local and server).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>
	/// Row i is the i-th grid item under the shop. The tests pair Row(n) with "OnButton_Buy n": row
	/// 1 is the ad row, row 2 costs 100 luby and row 6 is a cash item.
	/// </summary>
	static GuiShop_GridItem Row(int i) => SingletonUi<GuiShop>.Instance.GetComponentsInChildren<GuiShop_GridItem>()[i];

	/// <summary>
	/// True while the waiting indicator is open. The purchase tests require it to be closed again
	/// after every outcome, whether paid, unpaid, rejected or unreachable.
	/// </summary>
	static bool Indicator => SingletonUi<GuiIndicator>.Instance.IsOpen();

	string Since(int start) => Output.ToString().Substring(start);

	// The message box's text, then OK.
	string Answer()
	{
		string shown = Show("GuiMsgBox");
		Run("press GuiMsgBox OnButton_Ok");
		return shown;
	}

	// The coupon button shows in Korean only.
	void OpenCoupon()
	{
		Run("press GuiMenu OnButton_Option", "toggle GuiOption OnToggle_Language TabKorean on", "press GuiOption Close", "press GuiMenu OnButton_Coupon");
	}

	/// <summary>
	/// Builds the expected message from the game's own text table, so the coupon checks follow
	/// whatever wording that table holds for the key.
	/// </summary>
	static string Msg(string key) => "m_msg: " + SingletonMono<TableMgr>.Instance.m_tableText.GetText(key);

	/// <summary>
	/// Types the code into the coupon window, confirms it, and returns the reply box's text after
	/// dismissing the box.
	/// </summary>
	string Coupon(string code)
	{
		Run("type GuiCoupon " + code, "press GuiCoupon OnButton_Ok");
		return Answer();
	}

	/// <summary>
	/// Binding to port 0 lets the operating system pick an unused port. The port number is read and
	/// the listener released, so the server or a failed connection can use it.
	/// </summary>
	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// Runs body with DW_SERVER_URL on a free port, with the game server there when serve is true.
	void WithServer(Action body, bool serve = true)
	{
		int port = FreePort();
		GameServer.Server server = serve ? new GameServer.Server() : null;
		server?.Start(port, Path.Combine(DataDir, "server"));
		string old = Environment.GetEnvironmentVariable("DW_SERVER_URL");
		Environment.SetEnvironmentVariable("DW_SERVER_URL", "http://127.0.0.1:" + port + "/");
		try { body(); }
		finally
		{
			Environment.SetEnvironmentVariable("DW_SERVER_URL", old);
			server?.Stop();
		}
	}

	[Fact]
	public void LubyRowAsksFirstAndChargesOnlyOnOk()
	{
		EnterGame();
		Db.userInfo.luby = 150;
		Run("press GuiMenu OnButton_Shop");
		// Row 2 costs 100 luby and grants 10,000 gold, so 150 luby leaves 50 after OK.
		Assert.Equal("100", Field<UILabel>(Row(2), "m_labelPrice").text);

		Run("press GuiShop OnButton_Buy 2");
		Assert.Contains("m_msg: Buy 10,000 gold?", Show("GuiMsgBox"));
		Run("press GuiMsgBox OnButton_Cancel");
		Assert.Equal(150, Db.userInfo.luby);

		Run("press GuiShop OnButton_Buy 2", "press GuiMsgBox OnButton_Ok");
		Assert.Contains("m_msg: Purchase complete.", Answer());
		Assert.Equal(50, Db.userInfo.luby);
		Assert.Equal(new BigInteger(10000), Singleton<UserDataMgr>.Instance.Gold);
		Assert.Contains("m_labelLuby: 50", Show("GuiMenu"));

		// Short at the press, or short by the time OK comes: nothing is charged.
		Run("press GuiShop OnButton_Buy 4");
		Assert.Contains("m_msg: Not enough luby.", Answer());
		// Luby is raised to 150 so the confirmation opens, then cut to 60 before OK. The refusal
		// that follows shows the price is checked again on OK, and blueStone staying 0 shows
		// nothing was granted.
		Db.userInfo.luby = 150;
		Run("press GuiShop OnButton_Buy 4");
		Db.userInfo.luby = 60;
		Run("press GuiMsgBox OnButton_Ok");
		Assert.Contains("m_msg: Not enough luby.", Show("GuiMsgBox"));
		Assert.Equal(60, Db.userInfo.luby);
		Assert.Equal(0, Db.userInfo.blueStone);
	}

	[Fact]
	public void AdRowPaysThenHoldsItsCooldownAndStopsAtTheDailyLimit()
	{
		EnterGame();
		// The short wait lets the fake video finish and report before the reward box is read.
		Run("press GuiMenu OnButton_Shop", "press GuiShop OnButton_Buy 1", "wait 0.1");
		Assert.Contains("[Ads] video ad finished", Output.ToString());
		Assert.Contains("m_msg: Ad reward received.", Answer());
		Assert.Equal(10, Db.userInfo.luby);

		// A second press during the cooldown changes nothing. The label shows 1 of 10 ads used,
		// the timer shows a little under ten minutes, and the button is disabled.
		Run("wait 5", "press GuiShop OnButton_Buy 1");
		Assert.Equal("1/10", Field<UILabel>(Row(1), "m_labelAdsCount").text);
		Assert.StartsWith("09:5", Field<UILabel>(Row(1), "m_labelTime").text);
		Assert.False(Field<UIButton>(Row(1), "m_btnBuy").isEnabled);
		Assert.Equal(10, Db.userInfo.luby);

		// The cooldown is saved with the game and goes on after a restart.
		Run("press GuiShop OnButton_Close");
		Boot();
		EnterGame();
		Run("press GuiMenu OnButton_Shop");
		// Between 580 and 595 seconds left after the restart means the saved cooldown carried on
		// and was not reset.
		Assert.InRange(Db.unityAdsLubyRemainTime, 580f, 595f);
		Assert.False(Field<UIButton>(Row(1), "m_btnBuy").isEnabled);

		// The tenth ad of the day disables the row for good, cooldown or not.
		Db.unityAdsLubyCount = 9;
		// A count of 9 with no cooldown allows exactly one more ad. That ad brings luby from 10 to
		// 20.
		Db.unityAdsLubyRemainTime = 0;
		Run("press GuiShop OnButton_Close", "press GuiMenu OnButton_Shop", "press GuiShop OnButton_Buy 1", "wait 0.1", "press GuiMsgBox OnButton_Ok");
		Assert.Equal(20, Db.userInfo.luby);
		// The cooldown is cleared again after the tenth ad, so only the 10/10 count can explain
		// the button being disabled.
		Db.unityAdsLubyRemainTime = 0;
		Run("wait 0.1");
		Assert.Equal("10/10", Field<UILabel>(Row(1), "m_labelAdsCount").text);
		Assert.False(Field<UIButton>(Row(1), "m_btnBuy").isEnabled);
	}

	[Fact]
	public void CashRowGrantsOnlyWhenPaidAndRemoveAdsHidesTheBanner()
	{
		EnterGame();
		// Fake billing starts unpaid, so this purchase logs "unpaid" and grants nothing.
		Run("press GuiMenu OnButton_Shop", "press GuiShop OnButton_Buy 6");
		Assert.Contains("[Billing] item1: unpaid", Output.ToString());
		Assert.Equal(0, Db.userInfo.luby);
		Assert.False(Indicator);

		Platform.FakeBilling.SetPaidForTest(true);
		Run("press GuiShop OnButton_Buy 6");
		Assert.Contains("m_msg: Purchase complete.", Answer());
		Assert.Equal(100, Db.userInfo.luby);
		Assert.False(Indicator);

		// The log is marked here, so both banner checks only see what row 11, the remove-ads row,
		// causes.
		int start = Output.GetStringBuilder().Length;
		Run("press GuiShop OnButton_Buy 11");
		Assert.True(Db.removeAds);
		Assert.Contains("[Ads] banner hidden", Since(start));
		// The shop still lists all 11 rows after remove-ads is bought.
		Assert.Equal(11, SingletonUi<GuiShop>.Instance.GetComponentsInChildren<GuiShop_GridItem>().Length);
		// Menus otherwise show the banner, so opening options after the shop checks that removeAds
		// keeps the banner down.
		Run("press GuiShop OnButton_Close", "press GuiMenu OnButton_Option");
		Assert.DoesNotContain("banner shown", Since(start));
	}

	[Fact]
	public void OtherStoresBuyTheirOwnProducts()
	{
		// Each store reports its own product id for the same shop row 6.
		foreach ((RuntimePlatform platform, AppDef.EStore store, string product) in new[] {
			(RuntimePlatform.Android, AppDef.EStore.ONE, "onestore.item1"),
			(RuntimePlatform.Android, AppDef.EStore.SAMSUNG, "item1"),
			(RuntimePlatform.IPhonePlayer, AppDef.EStore.GOOGLE, "darkwarrior.item1") })
		{
			Boot(platform, store);
			EnterGame();
			// Luby is read before the purchase, so the check is a gain of exactly 100 whatever the
			// boot loaded.
			int luby = Db.userInfo.luby;
			Run("press GuiMenu OnButton_Shop", "press GuiShop OnButton_Buy 6");
			Assert.Contains("[Billing] " + product + ": unpaid", Output.ToString());
			Assert.False(Indicator);
			Platform.FakeBilling.SetPaidForTest(true);
			Run("press GuiShop OnButton_Buy 6");
			Assert.Equal(luby + 100, Db.userInfo.luby);
			Assert.False(Indicator);
		}
	}

	[Fact]
	public void WithPurchaseCheckingTheServersVerifyDecides()
	{
		EnterGame();
		// With purchase checking on, even a paid purchase is granted only when the server's verify
		// reply allows it. Here the local server rejects it.
		AppDef.VERITY_PURCHASE = true;
		Platform.FakeBilling.SetPaidForTest(true);
		Run("press GuiMenu OnButton_Shop");
		WithServer(() => Run("press GuiShop OnButton_Buy 6"));
		Assert.Contains("m_msg: The purchase could not be verified.", Answer());
		Assert.Equal(0, Db.userInfo.luby);
		Assert.False(Indicator);

		// No server: nothing granted, the indicator closes.
		WithServer(() => Run("press GuiShop OnButton_Buy 6"), serve: false);
		Assert.Contains("[Web] http://127.0.0.1:", Output.ToString());
		Assert.False(Indicator);

		// A hand-built reply with verify 1, passed straight to DispatchWebPacket, grants the 100
		// luby. This shows that the grant waits on that reply.
		WebPacket ack = new WebPacket();
		ack.SetData("{\"id\":2,\"sku\":\"item1\",\"verify\":1}");
		ack.Deserialize();
		Assert.True(Stage.DispatchWebPacket(ack));
		Assert.Equal(100, Db.userInfo.luby);
	}

	[Fact]
	public void MenusShowTheBannerAndTheInterstitialWaitsItsTime()
	{
		EnterGame();
		int start = Output.GetStringBuilder().Length;
		Run("press GuiMenu OnButton_Shop");
		Assert.Contains("[Ads] banner shown", Since(start));
		Assert.DoesNotContain("interstitial shown", Since(start));
		Run("press GuiShop OnButton_Close");
		Assert.Contains("[Ads] banner hidden", Since(start));

		// The interstitial appears only once FRONT_ADS_WAIT_TIME has passed, and then on the next
		// menu opened.
		Run("wait " + AppDef.FRONT_ADS_WAIT_TIME, "press GuiMenu OnButton_Mission");
		Assert.Contains("[Ads] interstitial shown", Since(start));

		Run("press GuiMission OnButton_Close");
		// With removeAds set, opening a menu writes no "[Ads]" line of any kind.
		Db.removeAds = true;
		start = Output.GetStringBuilder().Length;
		Run("press GuiMenu OnButton_Shop");
		Assert.DoesNotContain("[Ads]", Since(start));
	}

	[Fact]
	public void LocalCouponsPayOnceEach()
	{
		EnterGame();
		OpenCoupon();
		// The five codes pay 50 + 50 + 77 + 100 + 111 = 388 luby in all.
		string[] codes = { "CP00001", "CP500", "CP00777", "CP01000", "CP01111" };
		foreach (string code in codes)
			Assert.Contains(Msg("coupon_complete"), Coupon(code));
		Assert.Equal(50 + 50 + 77 + 100 + 111, Db.userInfo.luby);

		// Entering the codes again in lower case counts as already used, so a code is matched
		// without regard to case. An empty code does not exist, and luby stays at 388.
		foreach (string code in codes)
			Assert.Contains(Msg("coupon_already_use"), Coupon(code.ToLowerInvariant()));
		Assert.Contains(Msg("coupon_not_exist"), Coupon(""));
		Assert.Equal(388, Db.userInfo.luby);
	}

	[Fact]
	public void ServerCouponsPayOnceAndOneTypeAMonth()
	{
		EnterGame();
		OpenCoupon();
		WithServer(() =>
		{
			// DWLUBY100 pays 100 luby once. The same code again is already used, and an unknown
			// code does not exist.
			Assert.Contains(Msg("coupon_complete"), Coupon("DWLUBY100"));
			Assert.Contains(Msg("coupon_already_use"), Coupon("DWLUBY100"));
			Assert.Contains(Msg("coupon_not_exist"), Coupon("NOSUCH"));
			// Another type-1 code: the server pays it, the game refuses it this month.
			Assert.Contains(Msg("coupon_already_account"), Coupon("DWLUBY50"));
			Assert.Equal(100, Db.userInfo.luby);

			// A type used last month is free again.
			Db.month = "200001";
			Db.useCouponType.Add("2");
			Assert.Contains(Msg("coupon_complete"), Coupon("DWGOLD5000"));
		});
		// The gold coupon's 5000 is checked after the server has stopped. The indicator must also
		// be closed.
		Assert.Equal(new BigInteger(5000), Singleton<UserDataMgr>.Instance.Gold);
		Assert.Equal(new[] { "2" }, Db.useCouponType);
		Assert.Equal(Singleton<TimeMgr>.Instance.GetMonth(), Db.month);
		Assert.False(Indicator);
	}
}

/*
 * Drives the game through text scripts given to Play.Player (wait, click, key, screen and quit
 * commands) and checks the screen dumps it prints and the save it leaves behind. Play.Saved takes
 * a lambda that edits the save before the run, and Play.Load reads the save back afterwards, so
 * each test checks both what was shown and what was stored. The paid store purchase runs through
 * Play.Scenario instead, as a static method that drives the Host one step at a time and reaches
 * into game state between clicks.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Game;
using UnityEngine.Purchasing;
using Xunit;

// The warehouse and the shop.
public class ShopTests
{
	/// <summary>
	/// Every script opens the same way: wait for the title, click it, then wait for the menu.
	/// </summary>
	const string Menu = "wait 2\nclick Title\nwait 1\n";
	/// <summary>
	/// Appended after selecting a warehouse item: clicks the put button to place that animal on the
	/// pen, then waits.
	/// </summary>
	const string Put = "/btn_00_BtnBase04(003)\nwait 1\n";

	[Fact]
	public void WarehouseListsOwnedAnimalsAndPutsThemOnThePen()
	{
		// An unedited save: a new game's full 5000 bait, with three of six kinds owned.
		string data = Play.Saved(s => { });
		string output = Play.Player(data, Menu + "click btn_Warehouse(001)\nwait 1\nscreen\n"
			+ "click ItemIndex000" + Put + "click ItemIndex001" + Put + "screen\nclick Close\nwait 1\n"
			+ "click btn_Warehouse(001)\nwait 1\nscreen\nquit\n");
		// Screen n is the dump printed by the n-th screen command in the script; this one is the
		// warehouse before anything is placed.
		string first = Play.Screen(output, 1);
		Assert.Contains("label ItemIndex000/Name: ウサギ", first);
		Assert.Contains("label ItemIndex001/Name: ニワトリ", first);
		Assert.Contains("label ItemIndex002/Name: カ", first);
		Assert.DoesNotContain("ItemIndex003", first);
		Assert.Contains("label ItemIndex000/tx_new_#FF2600(009): NEW", first);
		Assert.Contains("もっている種類 3/6", first);
		string placed = Play.Screen(output, 2);
		// Two animals placed take bait from 5000 to 4850, so together they cost 150, and the pen
		// now holds 2 of 200.
		Assert.Contains(": 4850/5000", placed);
		Assert.Contains(": 2/200", placed);
		Assert.Contains("item unit_0002", placed);
		Assert.Contains("item unit_0003", placed);
		string again = Play.Screen(output, 3);
		// Reopened, both placed animals carry the Arranged mark, while the put button stays on the
		// screen.
		Assert.Contains("sprite ItemIndex000/spr_00_Arranged(001): Arranged", again);
		Assert.Contains("sprite ItemIndex001/spr_00_Arranged(001): Arranged", again);
		Assert.Contains("\nbutton btn_00_BtnBase04(003)\n", again);
		// The bait spent is written to the save, not just shown.
		Assert.Equal(4850, Play.Load(data).game.bait);

		// A save older than the newest unit of the master lists the others.
		data = Play.Saved(s => Array.Resize(ref s.game.userUnitInfo, s.game.userUnitInfo.Length - 1));
		// Cutting the last entry off userUnitInfo drops the third kind, so the list ends at
		// ItemIndex001.
		output = Play.Player(data, Menu + "click btn_Warehouse(001)\nwait 1\nscreen\nquit\n");
		string older = Play.Screen(output, 1);
		Assert.Contains("label ItemIndex001/Name: ニワトリ", older);
		Assert.DoesNotContain("ItemIndex002", older);
	}

	[Fact]
	public void ShopSellsBaitAndAnimalsForCoinsAndTheStoreAnimalStaysUnpaid()
	{
		// Bait starts 1000 under the cap so one 500 pack fits; coins stay at a new game's 4000.
		string data = Play.Saved(s => s.game.bait = 4000);
		string output = Play.Player(data, Menu + "click btn_Shop(004)\nwait 2\nscreen\n"
			+ "click ItemIndex000/PriceCoin(001)/Buy\nwait 2\nscreen\n"
			+ "click ItemIndex002/Price(005)/Buy\nwait 1\nscreen\nclick Button1\nwait 1\n"
			+ "click btn_00_btnTokushouhou(001)\nwait 1\nscreen\nkey Escape\nwait 1\n"
			+ "click ItemIndex001/PriceCoin(001)/Buy\nwait 1\nscreen\nclick Home\nwait 1\n"
			+ "click btn_Warehouse(001)\nwait 1\nscreen\nquit\n");
		string shop = Play.Screen(output, 1);
		Assert.Contains("label ItemIndex000/Name: エサ", shop);
		Assert.Contains("label ItemIndex001/Name: ブタ", shop);
		Assert.Contains("label PriceCoin(001)/Num: 1000コイン", shop);
		Assert.Contains("label ItemIndex002/Name: ヒツジ", shop);
		Assert.Contains("label Price(005)/Num: ￥120", shop);
		Assert.DoesNotContain("ウサギ", shop);
		Assert.DoesNotContain("ウシ", shop);
		// One bait pack bought: 4000 becomes 4500.
		Assert.Contains(": 4500/5000", Play.Screen(output, 2));
		// The sheep sells for money through the store; when the store doesn't pay, the purchase is
		// logged unpaid and screen 3 shows the connection failure.
		Assert.Contains("[store] purchase of sheep: unpaid", output);
		Assert.Contains("label Text: ストアにつながりませんでした。", Play.Screen(output, 3));
		// Screen 4 is the legal notice opened from the shop; Escape closes it before the pig is
		// bought.
		Assert.Contains("label Text: 特定商取引法に基づく表記 / 販売事業者", Play.Screen(output, 4));
		string complete = Play.Screen(output, 5);
		Assert.Contains("label tx_caption_#442200(001): 購入完了", complete);
		// Once bought, the pig leaves the shop and shows up third in the warehouse.
		Assert.DoesNotContain("ブタ", complete);
		string warehouse = Play.Screen(output, 6);
		Assert.Contains("label ItemIndex002/Name: ブタ", warehouse);
		SaveData.UserGame game = Play.Load(data).game;
		// 4000 coins minus 100 for bait and 1000 for the pig leaves 2900.
		Assert.Equal(2900, game.coin);
		Assert.Equal(4500, game.bait);
		// unit_0006 is the sheep; unpaid, it isn't granted.
		Assert.False(Array.Find(game.userUnitInfo, u => u.unitId == "unit_0006").have);
	}

	// Bait stops at 5000 and its button goes when bait is full or coins are short; an animal the
	// coins don't reach can't be bought; English shows its own sprite and no legal notice.
	[Fact]
	public void BaitIsCappedAndButtonsGoWhenFullOrShortOfCoins()
	{
		// From 4800 one pack would pass 5000, so bait stops there; the second quick click finds
		// the button disabled, and after the wait the button is gone.
		string data = Play.Saved(s => s.game.bait = 4800);
		string output = Play.Player(data, Menu + "click btn_Shop(004)\nwait 2\n"
			+ "click ItemIndex000/PriceCoin(001)/Buy\nclick ItemIndex000/PriceCoin(001)/Buy\nwait 2\n"
			+ "click ItemIndex000/PriceCoin(001)/Buy\nscreen\nquit\n");
		Assert.Contains("ItemIndex000/PriceCoin(001)/Buy is disabled", output);
		Assert.Contains("no ItemIndex000/PriceCoin(001)/Buy on the screen", output);
		Assert.Contains("label ItemIndex000/Name: エサ\nsprite spr_00_Disable(009): Disable", Play.Screen(output, 1));
		// Only one pack was charged: bait 5000, and coins 4000 minus 100.
		Assert.Equal(5000, Play.Load(data).game.bait);
		Assert.Equal(3900, Play.Load(data).game.coin);

		// With exactly 100 coins, bait is affordable once and the 1000-coin pig not at all.
		data = Play.Saved(s => { s.game.bait = 4000; s.game.coin = 100; }, "--lang", "en");
		output = Play.Player(data, Menu + "click btn_Shop(004)\nwait 2\nscreen\n"
			+ "click ItemIndex001/PriceCoin(001)/Buy\nclick ItemIndex000/PriceCoin(001)/Buy\nwait 2\nscreen\nquit\n", "--lang", "en");
		string shop = Play.Screen(output, 1);
		Assert.Contains("label PriceCoin(001)/Num: 100 coins", shop);
		Assert.Contains("label ItemIndex001/Name: Pig\nsprite spr_00_DisableE(109): DisableE", shop);
		Assert.DoesNotContain("btn_00_btnTokushouhou(001)", shop);
		Assert.Contains("no ItemIndex001/PriceCoin(001)/Buy on the screen", output);
		// After the last 100 coins are spent, the bait item shows the English disabled sprite too.
		Assert.Contains("sprite ItemIndex000/spr_00_DisableE(109): DisableE", Play.Screen(output, 2));
		SaveData.UserGame game = Play.Load(data).game;
		// 100 - 100 leaves 0 coins and bait goes 4000 + 500; the pig was never bought.
		Assert.Equal(0, game.coin);
		Assert.Equal(4500, game.bait);
		Assert.False(Array.Find(game.userUnitInfo, u => u.unitId == "unit_0004").have);
	}

	// Bait equal to the cost is enough; short of it, a warning and nothing placed.
	[Fact]
	public void WarehouseWarnsWhenBaitIsShort()
	{
		// 150 is exactly what the first two animals cost, so both are placed, bait reaches 0 and
		// the third put fails.
		string data = Play.Saved(s => s.game.bait = 150);
		string output = Play.Player(data, Menu + "click btn_Warehouse(001)\nwait 1\n"
			+ "click ItemIndex000" + Put + "click ItemIndex001" + Put + "click ItemIndex002" + Put + "screen\nquit\n");
		string screen = Play.Screen(output, 1);
		Assert.Contains("label Text: エサがたりません。", screen);
		Assert.Contains(": 0/5000", screen);
		Assert.Contains(": 2/200", screen);
		Assert.DoesNotContain("item unit_0066", screen);
	}

	// A paid store purchase grants the animal and takes it from the shop; a receipt the save has
	// lost gives it back and keeps it hidden.
	[Fact]
	public void APaidStoreAnimalIsGrantedAndLeavesTheShop()
	{
		// Runs as a scenario because its steps set StoreStandIn and edit the save in memory
		// between clicks, which a script can't do.
		Play.Scenario(PaidStorePurchase, Play.NewData());
	}

	static void PaidStorePurchase(Host host)
	{
		UserData ud = GlobalObjects.Instance.UD;
		ud.data.game.tcAnimalZero = 0;
		host.Run("wait 2");
		host.Run("click Title");
		host.Run("wait 1");
		host.Run("click btn_Shop(004)");
		host.Run("wait 2");
		// Set after the shop opens and just before the buy, so this store purchase is paid, unlike
		// the one in the shop test.
		StoreStandIn.Pays = true;
		host.Run("click ItemIndex002/Price(005)/Buy");
		host.Run("wait 1");
		Assert.True(ud.GetUnitInfo("unit_0006").have);
		string screen = host.Screen();
		Assert.Contains("購入完了", screen);
		Assert.DoesNotContain("ヒツジ", screen);
		Assert.Contains("ブタ", screen);
		host.Run("click Back");
		host.Run("click Close");
		host.Run("wait 1");
		// Drops ownership in memory, as a save that lost the purchase would; reopening the shop
		// has to grant the sheep again.
		ud.GetUnitInfo("unit_0006").have = false;
		host.Run("click btn_Shop(004)");
		host.Run("wait 2");
		Assert.Contains("ブタ", host.Screen());
		Assert.DoesNotContain("ヒツジ", host.Screen());
		Assert.True(ud.GetUnitInfo("unit_0006").have);
	}
}

/*
 * Drives the game through typed command scripts and checks the printed output and screen dumps for
 * the config screen, the help pages and the coin ad reward. Most tests start the player in a fresh
 * process with Play.Player and cut its output into screens with Play.Screen. The menu-side and
 * ad-limit tests instead run as Play.Scenario methods inside the game's own process, so they can
 * read and set GlobalObjects state between commands. Tests that check saving run twice on one data
 * folder, so the second run loads what the first left behind.
 */
using System;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// Config, help and coin get.
public class ConfigTests
{
	/// <summary>
	/// Waits past the title, clicks it and waits again so the main menu is up; most player scripts
	/// here begin with it.
	/// </summary>
	const string Open = "wait 2\nclick Title\nwait 1\n";
	/// <summary>
	/// The BGM and SE sliders as the screen dump names them, told apart only by the number suffix;
	/// tests append a value for a slider command or ": value" for a screen check.
	/// </summary>
	const string Bgm = "sli_lr_00_b=sliderB_g=sliderG_t=sliderT(007)";
	const string Se = "sli_lr_00_b=sliderB_g=sliderG_t=sliderT(011)";

	/// <summary>
	/// The game's singleton; it reflects the game only inside scenario methods, which share the
	/// game's process.
	/// </summary>
	static GlobalObjects GO
	{
		get { return GlobalObjects.Instance; }
	}

	/// <summary>
	/// A fresh data folder holding a new game's save, with only Play.Saved's alert-timer edit, so
	/// no alert interrupts a click script.
	/// </summary>
	static string NewData()
	{
		return Play.Saved(s => { });
	}

	[Fact]
	public void ConfigVolumesAndMenuSideSurviveARestart()
	{
		// One folder for both runs, so the second run loads the volumes and menu side that the
		// first one changed.
		string data = NewData();
		// Two BGM minus clicks take 1.0 to 0.8 in 0.1 steps, the slider command sets SE straight
		// to 0.3, the toggle moves the menu to the right, BtnBase00 closes config, and quit ends
		// the run before the second one starts.
		string first = Play.Player(data, Open + "click btn_Config(010)\nwait 1\nclick btn_00_btnMinus(006)\nclick btn_00_btnMinus(006)\n"
			+ "slider " + Se + " 0.3\ntoggle btn_00_checkOff_checkOn(034)\nclick btn_00_BtnBase00(022)\nwait 2\nquit\n");
		Assert.Contains("[audio] BGM volume 0.8", first);
		Assert.Contains("SE plays se_volume at volume 0.3", first);
		Assert.DoesNotContain("[exception]", first);

		// The title music already plays at 0.8 before config is opened, so the saved volume was
		// applied at start-up and not only on the config screen.
		string second = Play.Player(data, Open + "click btn_Config(010)\nwait 1\nscreen\n");
		Assert.Contains("BGM plays bgm_title (loop) at volume 0.8", second);
		string screen = Play.Screen(second, 1);
		Assert.Contains("slider " + Bgm + ": 0.80", screen);
		Assert.Contains("slider " + Se + ": 0.30", screen);
		// The two checkboxes work as a pair: after the first run, the right one (034) is on and
		// the left one (035) is off.
		Assert.Contains("toggle btn_00_checkOff_checkOn(035): off", screen);
		Assert.Contains("toggle btn_00_checkOff_checkOn(034): on", screen);
		Assert.Contains("label tx_btnPos02_#442200(037): 右", screen);
	}

	[Fact]
	public void VolumeButtonsStopAtOneAndZero()
	{
		// The BGM plus click comes when BGM is already at its 1.0 top. The eleven SE minus clicks
		// go past zero at 0.1 a step, so the last ones test the floor.
		string output = Play.Player(NewData(), Open + "click btn_Config(010)\nwait 1\nclick btn_00_btnPlus(005)\n"
			+ string.Concat(Enumerable.Repeat("click btn_00_btnMinus(010)\n", 11)) + "screen\n");
		string screen = Play.Screen(output, 1);
		Assert.Contains("slider " + Bgm + ": 1.00", screen);
		Assert.Contains("slider " + Se + ": 0.00", screen);
		// No BGM volume log at all proves the plus click at the top changed nothing.
		Assert.DoesNotContain("[audio] BGM volume", output);
		Assert.DoesNotContain("at volume -", output);
	}

	[Fact]
	public void MenuSideIsSavedAndApplied()
	{
		string data = NewData();
		// The order matters: the first scenario switches the menu to the right and quits, and the
		// second must start with it on the right.
		Play.Scenario(MenuToTheRight, data);
		Play.Scenario(MenuStartsRightAndGoesBack, data);
	}

	/// <summary>
	/// Opens config, flips the given checkbox, closes with BtnBase00 and waits for the main menu to
	/// be rebuilt on its new side.
	/// </summary>
	static void SwitchMenu(Host host, string toggle)
	{
		host.Run("click btn_Config(010)");
		host.Run("wait 1");
		host.Run("toggle " + toggle);
		host.Run("click btn_00_BtnBase00(022)");
		host.Run("wait 2");
	}

	/// <summary>
	/// Checks that exactly one MainMenu sits under the scene's UI, so it was rebuilt and not added
	/// twice. It then checks that the side agrees in the menu and in the save (stored as a byte),
	/// and that the farm's MoveCollider and the coin button sit at the expected x, to three
	/// decimals.
	/// </summary>
	static void AssertMenuSide(GameTypes.MenuLayoutType side, float collider, float coinButton)
	{
		GameObject ui = GO.GC.ActiveScene.UI;
		Assert.Single(ui.transform.Cast<Transform>(), t => t.name == "MainMenu");
		Assert.Equal(side, GO.GC.UIMainMenu.menuLayoutType);
		Assert.Equal((byte)side, GO.UD.data.conf.menuLayoutType);
		Assert.Equal(collider, GameObject.Find("FarmBg").FindChild("MoveCollider").transform.localPosition.x, 3);
		Assert.Equal(coinButton, ui.FindChild("btn_00_BtnCoinGet(002)").transform.localPosition.x, 3);
	}

	static void MenuToTheRight(Host host)
	{
		host.Run("wait 2");
		host.Run("click Title");
		host.Run("wait 1");
		AssertMenuSide(GameTypes.MenuLayoutType.Left, 0.0f, 300.0f);
		SwitchMenu(host, "btn_00_checkOff_checkOn(034)");
		AssertMenuSide(GameTypes.MenuLayoutType.Right, -0.22f, -300.0f);
		// Ends this run so that the next scenario's fresh process starts from what this one saved.
		host.Run("quit");
	}

	static void MenuStartsRightAndGoesBack(Host host)
	{
		host.Run("wait 2");
		host.Run("click Title");
		host.Run("wait 1");
		AssertMenuSide(GameTypes.MenuLayoutType.Right, -0.22f, -300.0f);
		SwitchMenu(host, "btn_00_checkOff_checkOn(035)");
		AssertMenuSide(GameTypes.MenuLayoutType.Left, 0.0f, 300.0f);
	}

	[Fact]
	public void HelpPagesThroughAllTenAndWrapsBothWays()
	{
		// Screen 1 is page one and screens 2 to 11 follow ten Next clicks, so screen 11 has
		// wrapped back to page one. One Prev click from there gives screen 12, which wraps back to
		// page ten. The "--lang en" argument makes the texts English.
		string output = Play.Player(NewData(), Open + "click btn_Help(013)\nwait 1\nscreen\n"
			+ string.Concat(Enumerable.Repeat("click btn_00_BtnBase00(005)\nwait 0.3\nscreen\n", 10))
			+ "click btn_00_BtnPrev(007)\nwait 0.3\nscreen\n", "--lang", "en");
		const string Text = "label tx_message_orh_m11_#442200(001): ";
		Assert.Contains(Text + "Put animals on the pen. Pick them in the warehouse.", Play.Screen(output, 1));
		Assert.Contains(Text + "Animals eat feed every 30 minutes.", Play.Screen(output, 2));
		Assert.Contains(Text + "Watch a video to get coins.", Play.Screen(output, 10));
		Assert.Contains(Text + "Put animals on the pen.", Play.Screen(output, 11));
		Assert.Contains(Text + "Watch a video to get coins.", Play.Screen(output, 12));
		// Takes the message line of each of the first ten screens (the text after the label, up to
		// the newline) and requires ten different ones, so no page repeats.
		Assert.Equal(10, Enumerable.Range(1, 10).Select(n => Play.Screen(output, n).Split(Text)[1].Split('\n')[0]).Distinct().Count());
		Assert.Contains("label txg_BtnFontA00_ac(006): Next", Play.Screen(output, 1));
	}

	[Fact]
	public void AWatchedAdGivesCoinsWithTheModalAndRetryShowsAnother()
	{
		// BtnCoinGet plays an ad, BtnBase00(009) in the modal plays another one, and
		// BtnBase00(006) closes the modal. From the new game's 4,000 coins, two rewards of 1000
		// give 6,000.
		string output = Play.Player(NewData(), "wait 2\nclick Title\nwait 2\nclick btn_00_BtnCoinGet(002)\nwait 4\nscreen\n"
			+ "click btn_00_BtnBase00(009)\nwait 4\nscreen\nclick btn_00_BtnBase00(006)\nwait 4\nscreen\n");
		// Splitting on the log line and subtracting one counts how often it occurs, which here
		// must be exactly two ads.
		Assert.Equal(2, output.Split("[ads] showing rewardedVideo").Length - 1);
		string modal = Play.Screen(output, 1);
		Assert.Contains("label tx_GetCoin_#442200(004): 1000コインもらいました", modal);
		Assert.Contains("label txg_BtnFontA00_ac(010): もういちど見る", modal);
		Assert.Contains("label tx_GetCoin_#442200(004): 1000コインもらいました", Play.Screen(output, 2));
		string after = Play.Screen(output, 3);
		Assert.DoesNotContain("tx_GetCoin", after);
		Assert.Contains(": 6,000", after);
		Assert.Contains("button btn_00_BtnCoinGet(002)", after);
	}

	[Fact]
	public void AdsWarnOverTheDailyLimitUntilANewDayAndWhenAnAdFails()
	{
		// Uses a bare new data folder, so the scenario itself zeroes the alert timer once the game
		// is running.
		Play.Scenario(AdLimitAndFailure, Play.NewData());
	}

	static void AdLimitAndFailure(Host host)
	{
		host.Run("wait 2");
		// Zeroed after the first wait so that the no-animals alert cannot cover the coin button.
		GO.UD.data.game.tcAnimalZero = 0;
		host.Run("click Title");
		host.Run("wait 2");
		// Today's local midnight as Unix seconds; as the stamp of the last check, it makes the
		// play count of 21 count as today's.
		long today = GameUtility.dateTimeToUnixTime(DateTime.Today.ToUniversalTime());
		GO.UD.data.conf.adsLastCheckTime = today;
		// Far past the daily limit: the click must show the warning and leave the count unchanged.
		GO.UD.data.conf.adsTodayPlayCount = 21;
		host.Run("click btn_00_BtnCoinGet(002)");
		host.Run("wait 1");
		Assert.Contains("label Text: 今日はもう動画を見られません。", host.Screen());
		Assert.Equal(21, GO.UD.data.conf.adsTodayPlayCount);

		// Closes the warning before the second attempt.
		host.Run("click Button1");
		host.Run("wait 4");
		GO.UD.data.conf.adsLastCheckTime = today - 86400;
		AdsStandIn.Result = ShowResult.Failed;
		host.Run("click btn_00_BtnCoinGet(002)");
		host.Run("wait 4");
		Assert.Equal(today, GO.UD.data.conf.adsLastCheckTime);
		Assert.Equal(1, GO.UD.data.conf.adsTodayPlayCount);
		string screen = host.Screen();
		Assert.Contains("label Text: 動画を再生できませんでした。", screen);
		Assert.DoesNotContain("tx_GetCoin", screen);
		Assert.Equal(4000, GO.UD.Coin);
	}
}

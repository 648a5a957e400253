/*
 * Runs the player on fresh or prepared save folders and checks the log lines, the first screens
 * and the prefs kept between runs. Play.Prefs and Play.WritePrefs edit the stored prefs directly,
 * which is how a version change or a lost save is set up before the next run.
 */
using System.IO;
using Xunit;

// The start, the title, and the save across runs.
public class StartTests
{
	[Fact]
	public void StartFadesToThePenWithTheTitleAndANewGame()
	{
		// No click yet: the title screen shows a new game's 4,000 coins, full 5000 bait and an
		// empty pen of 200.
		string output = Play.Player(Play.NewData(), "wait 2\nscreen\n");
		Assert.Contains("SetInitData", output);
		Assert.Contains("[store] initialised", output);
		Assert.Contains("[scene] SceneMain", output);
		Assert.Contains("BGM plays bgm_title", output);
		string screen = Play.Screen(output, 1);
		Assert.Contains("label Contents/txg_CmnFontA00_ac(004): © Pen Keepers", screen);
		Assert.Contains("sprite spr_00_TitleLogo(002): TitleLogo\n", screen);
		Assert.Contains("button Title", screen);
		Assert.Contains(": 4,000", screen);
		Assert.Contains(": 5000/5000", screen);
		Assert.Contains(": 0/200", screen);
		Assert.DoesNotContain("[exception]", output);
	}

	[Fact]
	public void ClickOnTheTitleOpensTheMenuWithTheGachaBadge()
	{
		string output = Play.Player(Play.NewData(), "wait 2\nclick Title\nwait 1\nscreen\n");
		string screen = Play.Screen(output, 1);
		Assert.DoesNotContain("button Title", screen);
		Assert.Contains("button btn_Warehouse(001)", screen);
		Assert.Contains("label txg_CmnFontA00_ac(008): カプセル", screen);
		Assert.Contains("label tx_BadgeNum_#ffffff(017): 4", screen);
		// A new game's "no animals" timer starts 90 s back on the device's clock.
		Assert.Contains("label Text: 牧場にどうぶつがいません。", screen);
	}

	[Fact]
	public void EnglishShowsTheEnglishLogoAndTexts()
	{
		// The menu texts switch to English; the logo is checked in a second run because it is
		// shown only on the title, before any click.
		string output = Play.Player(Play.NewData(), "wait 2\nclick Title\nwait 1\nscreen\n", "--lang", "en");
		string screen = Play.Screen(output, 1);
		Assert.Contains("label txg_CmnFontA00_ac(008): Capsule", screen);
		Assert.Contains(": Feed", screen);
		output = Play.Player(Play.NewData(), "wait 2\nscreen\n", "--lang", "en");
		Assert.Contains("sprite spr_00_TitleLogo(002): TitleLogoE", Play.Screen(output, 1));
	}

	[Fact]
	public void ASecondRunLoadsTheSaveAndAnotherVersionStartsANewGame()
	{
		string data = Play.NewData();
		// The same folder run twice: the first run initialises a new game, the second reads the
		// prefs and keeps the save.
		Assert.Contains("SetInitData", Play.Player(data, "wait 2\nquit\n"));
		string second = Play.Player(data, "wait 2\nquit\n");
		Assert.Contains("[prefs] read", second);
		Assert.DoesNotContain("SetInitData", second);

		var prefs = Play.Prefs(data);
		// An older stored VERSION, 0.31, starts a new game, and 0.32 is written back.
		prefs["VERSION"] = 0.31f;
		Play.WritePrefs(data, prefs);
		Assert.Contains("SetInitData", Play.Player(data, "wait 2\nquit\n"));
		Assert.Equal(0.32f, Play.Prefs(data)["VERSION"].GetValue<float>());

		// The version kept and the save lost: a new game, on an iPhone too.
		prefs = Play.Prefs(data);
		// SaveKey finds the save's entry in prefs; removing it keeps VERSION but loses the save.
		prefs.Remove(Play.SaveKey(prefs));
		Play.WritePrefs(data, prefs);
		// The iPhone start must not throw and must give a new game's 4000 coins, both on screen
		// and in the save.
		string lost = Play.Player(data, "wait 2\nscreen\nquit\n", "--platform", "ios");
		Assert.Contains("SetInitData", lost);
		Assert.DoesNotContain("[exception]", lost);
		Assert.Contains(": 4,000", Play.Screen(lost, 1));
		Assert.Equal(4000, Play.Load(data).game.coin);
	}
}

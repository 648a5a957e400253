/*
 * Tests the capsule draw scene through in-process scenarios on a started game, and tests the
 * AssetGachaMaster lottery directly. ToGacha goes from the title to the draw scene, dumps the
 * screen, presses the draw button and dumps again. Run feeds a script line by line after turning
 * off the no-animals alert. Unit reads the drawn unit's name from the result modal, and the draw
 * test compares it with the NEW badge.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Game;
using Xunit;

// The capsule draw scene, and the lottery it rests on.
public class GachaTests
{
	/// <summary>
	/// Screen 1 is the draw scene before anything happens; screen 2 follows the draw button, which
	/// must then be gone.
	/// </summary>
	const string ToGacha = "wait 2\nclick Title\nwait 1\nclick btn_Gacha(007)\nwait 4\nscreen\nclick btn_00_BtnBase02(008)\nwait 1\nscreen\n";

	// The new game's "no animals" alert follows the real clock; the player turns it off as its
	// checkbox does, so it cannot cover the menu.
	static void Run(Host host, string commands)
	{
		GlobalObjects.Instance.UD.data.conf.isAlertAnimalZero = false;
		foreach (string line in commands.Split('\n'))
		{
			host.Run(line);
		}
	}

	/// <summary>
	/// Draws once, draws once more, goes back home, then reopens the draw scene and leaves it with
	/// Escape, giving six screens in all.
	/// </summary>
	static void DrawTwiceThenBackAndEscape(Host host)
	{
		Run(host, ToGacha + "wait 3\nscreen\nclick BtnOneMore\nwait 4\nscreen\nclick BtnBack\nwait 4\nscreen\n"
			+ "click btn_Gacha(007)\nwait 4\nkey Escape\nwait 4\nscreen\n");
	}

	static void ShortOfCoins(Host host)
	{
		// Under the 1000-coin cost of one draw.
		GlobalObjects.Instance.UD.Coin = 500;
		Run(host, ToGacha + "click Button1\nwait 4\nscreen\n");
	}

	// The unit the result modal names: one of the line-up. Rabbit and chicken are owned from the start.
	static string Unit(string screen)
	{
		string name = Regex.Match(screen, @"tx_itemName_#442200\(010\): (.+)が出ました").Groups[1].Value;
		// Fails the test for any name outside the line-up.
		Assert.Contains(name, new[] { "ウサギ", "ニワトリ", "ブタ" });
		return name;
	}

	[Fact]
	public void ADrawTakes1000CoinsAndShowsTheUnitNewOnlyTheFirstTime()
	{
		// Seed 16 draws the pig twice.
		string output = Play.Scenario(DrawTwiceThenBackAndEscape, Play.NewData(), "--seed", "16");
		Assert.DoesNotContain("[exception]", output);
		Assert.Contains("label tx_caption_orh_m2_#442200(003): 1回1000コインでまわせます", Play.Screen(output, 1));
		// The new game starts with 4,000 coins; one draw leaves 3,000 and two leave 2,000.
		Assert.Contains(": 4,000", Play.Screen(output, 1));
		Assert.DoesNotContain("button btn_00_BtnBase02(008)", Play.Screen(output, 2));
		// The text between the first and second screen headings: the draw lowers the BGM to 0.5.
		Assert.Contains("[audio] BGM volume 0.5", output.Split("== screen")[1]);

		string first = Play.Screen(output, 3), second = Play.Screen(output, 4);
		Assert.Contains(": 3,000", first);
		Assert.Contains(": 2,000", second);
		// Only the pig can be new, because rabbit and chicken are owned from the start.
		Assert.Equal(Unit(first) == "ブタ", first.Contains("label tx_new_#FF2600(009): NEW"));
		// The second draw is new only if it is the pig and the first draw was not.
		Assert.Equal(Unit(second) == "ブタ" && Unit(first) != "ブタ", second.Contains("label tx_new_#FF2600(009): NEW"));

		string back = Play.Screen(output, 5);
		Assert.Contains("[audio] BGM volume 1", output.Split("== screen")[4]);
		Assert.Contains("SceneMain", back);
		Assert.Contains("button btn_Gacha(007)", back);
		Assert.Contains(": 2,000", back);
		// Three loads of the main scene: the start, BtnBack and Escape.
		Assert.Equal(3, Regex.Matches(output, @"\[scene\] SceneMain").Count);
		Assert.Contains("button btn_Gacha(007)", Play.Screen(output, 6));
	}

	[Fact]
	public void ShortOfCoinsWarnsAndGoesHome()
	{
		string output = Play.Scenario(ShortOfCoins, Play.NewData());
		Assert.Contains("コインがたりません（1回1000コイン・全4種類）", Play.Screen(output, 1));
		string warning = Play.Screen(output, 2);
		Assert.Contains("label Text: コインがたりません（1回1000コイン）", warning);
		Assert.Contains(": 500", warning);
		// No draw happens, so the music is never lowered.
		Assert.DoesNotContain("BGM volume", output);
		string home = Play.Screen(output, 3);
		Assert.Contains("SceneMain", home);
		Assert.Contains("button btn_Gacha(007)", home);
	}

	[Fact]
	public void TheLotteryDrawsByRatioOverTheWholeTotalAndNeverAZeroRatio()
	{
		var master = new AssetGachaMaster();
		master.Add("a", 3);
		master.Add("zero", 0);
		master.Add("b", 1);
		// With ratios 3, 0 and 1 out of a total of 4, "b" should come about 2000 times in 8000
		// draws; the range allows 400 either way.
		string[] draws = Enumerable.Range(0, 8000).Select(i => master.GetLottery().unitId).ToArray();
		Assert.DoesNotContain("zero", draws);
		Assert.InRange(draws.Count(d => d == "b"), 1600, 2400);

		master.Clear();
		master.Add("c", 1);
		master.Add("d", 1);
		// With equal ratios, "c" should come about 4000 times in 8000.
		Assert.InRange(Enumerable.Range(0, 8000).Count(i => master.GetLottery().unitId == "c"), 3400, 4600);
	}
}

/*
 * Drives the game's debug scenes through player scripts that name the start scene as an argument,
 * and checks the screen dumps. Overlay buttons are pressed with "gui" commands by their label, and
 * scene objects with "click", "tap" and "drag". It covers the log overlay, the item list reached
 * from it, the log viewer, the scene select, the test scenes' tap and swipe, and the item debug
 * menu. Select is the scene-select scene, used both as a start scene and as where the log viewer
 * returns to.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The debug log overlay, the item list, the log viewer, the scene select, the test
// scenes and the item debug menu.
public class DebugTests
{
	const string Select = "SceneTest132SceneSelect";

	[Fact]
	public void OverlayShowsAndClearsTheLogAndOpensTheItemList()
	{
		// The clear button empties the overlay's log, so screen 2 lacks the startup line, and ▼
		// swaps to the item list scene.
		string output = Play.Player(Play.NewData(), "wait 1\nscreen\ngui クリア\nwait 0.1\nscreen\ngui ▼\nwait 4\nscreen\n", Select);
		Assert.Contains("gui button: ▼", Play.Screen(output, 1));
		Assert.Contains("-> SetInitData", Play.Screen(output, 1));
		Assert.DoesNotContain("SetInitData", Play.Screen(output, 2));
		string list = Play.Screen(output, 3);
		Assert.Contains(": SceneTest132ItemList,", list);
		Assert.Contains("gui button: ヒツジ", list);
		Assert.DoesNotContain("gui button: ▼", list);
	}

	[Fact]
	public void ItemListShowsAUnitsCountsTheTimePageAndGoesBackToThePen()
	{
		// The two taps at (360, 1200) add the two units that the info page counts. The time page
		// then adds 10, takes 100 (clamped at 0), and later adds 1000 twice before confirming and
		// going back to the pen.
		string output = Play.Player(Play.NewData(), "wait 3\ntap 360 1200\ntap 360 1200\ngui ▼\nwait 4\ngui カ\nwait 0.1\nscreen\n"
			+ "gui 戻る\ngui ウシ\nwait 0.1\nscreen\ngui 戻る\ngui 時間を経過させる\ngui +10\ngui -100\ngui 決定\nwait 0.1\nscreen\n"
			+ "gui +1000\ngui +1000\ngui 決定\ngui 牧場に戻る\nwait 3\nscreen\n", "SceneTest132Work");
		string info = Play.Screen(output, 1);
		Assert.Contains("◆『カ』情報", info);
		Assert.Contains("現在の配置数　　:2匹", info);
		Assert.Contains("累計配置数　　　:2匹", info);
		Assert.Contains("肉にした数　　　:0匹", info);
		Assert.Contains("次の増殖時刻 : ", info);
		Assert.Contains("所持していません", Play.Screen(output, 2));
		// -100 from 10 stops at 0, and 決定 with 0 stays on the page.
		Assert.Contains("    + 0秒", Play.Screen(output, 3));
		// After returning, the pen is the main scene again with its title button and the overlay's
		// ▼.
		string pen = Play.Screen(output, 4);
		Assert.Contains(": SceneMain,", pen);
		Assert.Contains("button Title", pen);
		Assert.Contains("gui button: ▼", pen);
		// 2000 s went by for the game: the two mosquitoes (bornTime 120) bred 16 times.
		Assert.Contains(": 18/200", pen);
	}

	[Fact]
	public void LogViewerListsTheTextLogsNewestFirstAndShowsOne()
	{
		// A new install has no log folder: an empty list.
		string data = Play.NewData();
		// Run before the folder exists, so the viewer must open with no list and no exception.
		string empty = Play.Player(data, "wait 1\nscreen\n", "SceneLogViewer");
		Assert.DoesNotContain("[exception]", empty);
		Assert.Contains("gui button: 戻る", Play.Screen(empty, 1));
		// The log files go straight into the data folder's AppData; the .log file checks that only
		// the text logs are listed.
		Directory.CreateDirectory(Path.Combine(data, "AppData"));
		File.WriteAllText(Path.Combine(data, "AppData", "Log20240101.txt"), "first line\r\nsecond line\r\n");
		File.WriteAllText(Path.Combine(data, "AppData", "Log20240102.txt"), "newer\n");
		File.WriteAllText(Path.Combine(data, "AppData", "other.log"), "not listed\n");
		string output = Play.Player(data, "wait 1\nscreen\ngui Log20240101.txt\nwait 0.1\nscreen\ngui 戻る\nwait 1\nscreen\n", "SceneLogViewer");
		string first = Play.Screen(output, 1);
		// The newer log comes first, is marked as selected with ■■■, and has its text shown.
		Assert.Contains("gui button: ■■■Log20240102.txt\ngui button: Log20240101.txt\ngui label: newer", first);
		Assert.DoesNotContain("other.log", first);
		// Choosing the older log selects it instead, and its CRLF lines print as separate lines.
		Assert.Contains("gui button: ■■■Log20240101.txt\ngui label: first line\n    second line", Play.Screen(output, 2));
		Assert.Contains(": " + Select + ",", Play.Screen(output, 3));
	}

	[Fact]
	public void SceneSelectListsTheDebugScenesAndItsButtonChangesScene()
	{
		// Clicks the first SceneButton in the list, which leads to SceneTest132Work.
		string output = Play.Player(Play.NewData(), "wait 1\nscreen\nclick SceneButton\nwait 4\nscreen\n", Select);
		string screen = Play.Screen(output, 1);
		Assert.Contains("label BtnTextLabel: ￥100回す", screen);
		foreach (string scene in new[] { "SceneTest132Work", "SceneTest132ItemList", "SceneLogViewer", "SceneTest132Animal" })
		{
			Assert.Contains("label SceneButton/Label: " + scene + "\n", screen);
		}
		Assert.Contains(": SceneTest132Work,", Play.Screen(output, 2));
		Assert.DoesNotContain("[exception]", output);
	}

	[Fact]
	public void TestScenesAddAMosquitoOnAHighTapAndKillOnASwipe()
	{
		// A seeded run is replayed: the first shows where the new mosquito stands, the second swipes it.
		const string Tap = "wait 3\ntap 360 1000\ntap 360 1200\nscreen\n";
		// The first seeded run only finds where the new mosquito stands; seed 5 makes the second
		// run place it at the same spot.
		string first = Play.Player(Play.NewData(), Tap, "SceneTest132Work", "--seed", "5");
		Match at = Regex.Match(Play.Screen(first, 1), @"item unit_0066 Init at \((\d+), (\d+)\)");
		Assert.True(at.Success, first);
		Assert.Contains(": 1/200", Play.Screen(first, 1));
		// The swipe row is 30 pixels below the reported position, and the kill check subtracts the
		// 30 back. The drag runs 60 pixels either side of x.
		int x = int.Parse(at.Groups[1].Value), y = int.Parse(at.Groups[2].Value) + 30;
		string output = Play.Player(Play.NewData(), Tap + $"drag {x - 60} {y} {x + 60} {y}\nwait 1.5\nscreen\nkey Escape\nscreen\n", "SceneTest132Work", "--seed", "5");
		string killed = Play.Screen(output, 2);
		Assert.Contains($"item unit_0066 Meat at ({x}, {y - 30})", killed);
		// Three parts mean only two screens printed, so Escape ended the player before the third
		// screen command.
		Assert.Equal(3, output.Split("== screen").Length);
		Assert.DoesNotContain("[exception]", output);

		// The animal scene's swipe must be almost on the animal: 80 pixels above misses.
		output = Play.Player(Play.NewData(), "drag 150 720 270 720\ndrag 450 640 570 640\nwait 1.5\nscreen\n", "SceneTest132Animal");
		string animal = Play.Screen(output, 1);
		// The first drag misses, so the mosquito is still idle or moving and has not become meat.
		Assert.Matches(@"item Mosquito (Idle|Move) \(debug\)", animal);
		Assert.Contains("item Chicken Meat (debug) at (510, 640)", animal);
	}

	[Fact]
	public void ItemDebugMenuPlacesDebugAnimalsOnThePen()
	{
		// The first dump shows the debug menu's unit buttons; the two clicks place the two debug
		// animals that the second dump checks.
		string output = Play.Player(Play.NewData(), "wait 1\nscreen\nclick unit_0002\nclick unit_0066\nwait 1\nscreen\n", "SceneTest132Work");
		string menu = Play.Screen(output, 1);
		Assert.Contains("button unit_0005", menu);
		Assert.Contains("sprite unit_0066: Thumb_mosquito", menu);
		Assert.DoesNotContain("unit_0001", menu);
		string pen = Play.Screen(output, 2);
		Assert.Matches(@"item Rabbit \w+ \(debug\) at", pen);
		Assert.Matches(@"item Mosquito \w+ \(debug\) at", pen);
		// The count stays at 0 with both debug animals on the pen.
		Assert.Contains(": 0/200", pen);
		Assert.DoesNotContain("[exception]", output);
	}
}

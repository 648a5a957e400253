using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>
/// Runs the player in a fresh process, as a user does, and runs a test's scenario in a fresh
/// process of its own (the game keeps static state).
/// </summary>
public static class Play
{
	public static string NewData()
	{
		string dir = Path.Combine(Path.GetTempPath(), "pen-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// The player's output for typed commands (one a line), started with the given arguments.
	public static string Player(string data, string commands, params string[] args)
	{
		return Exec(Path.Combine(AppContext.BaseDirectory, "Player.dll"), data, commands, args);
	}

	// A test's static method run on a started game in a fresh process; its output, or the test fails.
	public static string Scenario(Action<Host> scenario, string data, params string[] args)
	{
		string name = scenario.Method.DeclaringType.FullName + "." + scenario.Method.Name;
		string output = Exec(Path.Combine(AppContext.BaseDirectory, "Tests.dll"), data, "", Prepend(name, args));
		Assert.True(output.Contains("[scenario passed]"), output);
		return output;
	}

	static string[] Prepend(string first, string[] rest)
	{
		var all = new string[rest.Length + 1];
		all[0] = first;
		rest.CopyTo(all, 1);
		return all;
	}

	static string Exec(string dll, string data, string commands, string[] args)
	{
		var info = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			StandardOutputEncoding = Encoding.UTF8,
		};
		info.ArgumentList.Add(dll);
		foreach (string a in args)
		{
			info.ArgumentList.Add(a);
		}
		info.ArgumentList.Add("--data");
		info.ArgumentList.Add(data);
		using (Process p = Process.Start(info))
		{
			var error = p.StandardError.ReadToEndAsync();
			var output = p.StandardOutput.ReadToEndAsync();
			p.StandardInput.Write(commands);
			p.StandardInput.Close();
			Assert.True(p.WaitForExit(120000), "the game did not end");
			return output.Result + error.Result;
		}
	}

	// The device's saved preferences (the save data among them) in a data folder.
	public static JsonObject Prefs(string data)
	{
		return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"))).AsObject();
	}

	public static void WritePrefs(string data, JsonObject prefs)
	{
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), prefs.ToJsonString());
	}

	// The saved game in a data folder: the prefs' one string value (BinaryFormatter, base64).
	public static string SaveKey(JsonObject prefs)
	{
		foreach (var pair in prefs)
		{
			if (pair.Value.GetValueKind() == JsonValueKind.String)
			{
				return pair.Key;
			}
		}
		Assert.Fail("no saved game");
		return null;
	}

	public static Game.SaveData Load(string data)
	{
		JsonObject prefs = Prefs(data);
		byte[] bytes = Convert.FromBase64String(prefs[SaveKey(prefs)].GetValue<string>());
		return (Game.SaveData)new BinaryFormatter().Deserialize(new MemoryStream(bytes));
	}

	// Changes the saved game in a data folder, as a device's older save would hold it.
	public static void EditSave(string data, Action<Game.SaveData> edit)
	{
		Game.SaveData save = Load(data);
		edit(save);
		var stream = new MemoryStream();
		new BinaryFormatter().Serialize(stream, save);
		JsonObject prefs = Prefs(data);
		prefs[SaveKey(prefs)] = Convert.ToBase64String(stream.ToArray());
		WritePrefs(data, prefs);
	}

	// A new game's save in a fresh data folder, changed as given. The "no animals" alert's timer,
	// which a new game sets on the real clock, is stopped so that no alert comes at a moment of its own.
	public static string Saved(Action<Game.SaveData> edit, params string[] args)
	{
		string data = NewData();
		Player(data, "wait 0.5\nquit\n", args);
		EditSave(data, save =>
		{
			save.game.tcAnimalZero = 0;
			edit(save);
		});
		return data;
	}

	// A unit of the save on the pen at (x, y) in the world, alive and fed until eatTime.
	public static Game.SaveData.UserUnitData Place(Game.SaveData save, string unitId, long eatTime, float x = 0, float y = 0)
	{
		Game.SaveData.UserUnitInfo info = Array.Find(save.game.userUnitInfo, i => i.unitId == unitId);
		Game.SaveData.UserUnitData slot = Array.Find(save.game.userUnitData, d => d.ofs < 0);
		slot.ofs = info.ofs;
		slot.eatTime = eatTime;
		slot.x = x;
		slot.y = y;
		info.nowCount++;
		info.aliveCount++;
		info.lib.allCounts++;
		info.have = true;
		info.nextUpTime = Now + 86400;
		save.game.tcAnimalZero = 0;
		return slot;
	}

	public static long Now
	{
		get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}

	// Where the screen shows the first item of a unit: "x y" in screen pixels.
	public static string Where(string screen, string unitId)
	{
		var m = System.Text.RegularExpressions.Regex.Match(screen, "item " + unitId + @" \w+ at \((-?\d+), (-?\d+)\)");
		Assert.True(m.Success, screen);
		return m.Groups[1].Value + " " + m.Groups[2].Value;
	}

	// The text between the nth "== screen" heading and the next command.
	public static string Screen(string output, int n)
	{
		string[] parts = output.Split("== screen");
		string part = parts[n];
		int end = part.IndexOf("\n> ");
		return end < 0 ? part : part.Substring(0, end);
	}
}

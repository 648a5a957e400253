using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The player: starts the game at SceneStart (or the scene named) and reads typed commands from
/// standard input until quit or the end of input.
/// Settings: --data DIR (GAME_DATA), --lang jp|en (GAME_LANG), --screen WxH (GAME_SCREEN),
/// --platform android|ios (GAME_PLATFORM), --seed N (GAME_SEED).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string scene;
		Host.Settings settings = Parse(args, out scene);
		var host = new Host(settings, Console.Out);
		Console.WriteLine("[player] " + scene + ", data in " + settings.DataPath + ". " + Host.Help);
		host.Start(scene);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!host.Run(line))
			{
				return 0;
			}
		}
		host.Close();
		return 0;
	}

	// The settings and the first scene the arguments and the environment give.
	public static Host.Settings Parse(string[] args, out string scene)
	{
		var settings = new Host.Settings();
		scene = "SceneStart";
		string data = Environment.GetEnvironmentVariable("GAME_DATA");
		string lang = Environment.GetEnvironmentVariable("GAME_LANG");
		string screen = Environment.GetEnvironmentVariable("GAME_SCREEN");
		string platform = Environment.GetEnvironmentVariable("GAME_PLATFORM");
		string seed = Environment.GetEnvironmentVariable("GAME_SEED");
		for (int i = 0; i < args.Length; i++)
		{
			string value = i + 1 < args.Length ? args[i + 1] : null;
			switch (args[i])
			{
			case "--data": data = value; i++; break;
			case "--lang": lang = value; i++; break;
			case "--screen": screen = value; i++; break;
			case "--platform": platform = value; i++; break;
			case "--seed": seed = value; i++; break;
			default: scene = args[i]; break;
			}
		}
		if (data != null)
		{
			settings.DataPath = Path.GetFullPath(data);
		}
		if (lang != null)
		{
			settings.Language = lang.StartsWith("en") ? SystemLanguage.English : SystemLanguage.Japanese;
		}
		if (screen != null)
		{
			string[] size = screen.Split('x');
			settings.Width = int.Parse(size[0]);
			settings.Height = int.Parse(size[1]);
		}
		if (platform != null)
		{
			settings.Platform = platform.StartsWith("ios") ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;
		}
		if (seed != null)
		{
			settings.Seed = int.Parse(seed);
		}
		return settings;
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Game;

/// <summary>
/// Does the device's and the engine host's part for the game: lays out the scenes the game asks
/// for, runs frames, passes typed input to the engine stand-in and tells what the screen shows.
/// </summary>
public class Host
{
	public class Settings
	{
		public string Root;
		public string DataPath = "savedata";
		public SystemLanguage Language = SystemLanguage.Japanese;
		public RuntimePlatform Platform = RuntimePlatform.Android;
		public int Width = 720;
		public int Height = 1280;
		public int Seed;
	}

	readonly TextWriter output;

	public Host(Settings settings, TextWriter output)
	{
		this.output = output;
		// Without a root the folder is searched for, and FindRoot throws when none is found.
		string root = settings.Root ?? FindRoot();
		EngineLoop.Configure(Path.Combine(root, "Resources"), settings.DataPath, settings.Language,
			settings.Platform, settings.Width, settings.Height, settings.Seed);
		EngineLoop.SceneLoader = name =>
		{
			string file = Path.Combine(root, "Scenes", name + ".json");
			if (!File.Exists(file))
			{
				Debug.LogError("no scene " + name);
				return;
			}
			Debug.Log("[scene] " + name);
			EngineLoop.LayOut(file);
		};
	}

	// The folder holding Resources/ and Scenes/, above the program.
	static string FindRoot()
	{
		// Path.GetDirectoryName gives null above the drive root, which ends the search.
		for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
		{
			if (Directory.Exists(Path.Combine(dir, "Resources")) && Directory.Exists(Path.Combine(dir, "Scenes")))
			{
				return dir;
			}
		}
		throw new DirectoryNotFoundException("no Resources/ and Scenes/ above " + AppContext.BaseDirectory);
	}

	public bool Quit
	{
		get { return EngineLoop.QuitRequested; }
	}

	public void Start(string sceneName)
	{
		EngineLoop.LoadScene(sceneName);
		EngineLoop.Frame();
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
		{
			EngineLoop.Frame();
		}
	}

	// Runs the frames in step with the wall clock, as a device does: N seconds take N seconds.
	public void Wait(float seconds)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// The frame count is rounded: if FrameTime is 0.02, a wait of 1 second runs 50 frames.
		int count = Mathf.RoundToInt(seconds / EngineLoop.FrameTime);
		for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
		{
			EngineLoop.Frame();
			// The milliseconds the frames are ahead of the clock. If FrameTime is 0.02 and 45 ms
			// have passed after the third frame, this is 15. A slow frame gives no sleep, so later
			// frames catch up.
			int ahead = (int)((i + 1) * EngineLoop.FrameTime * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0)
			{
				System.Threading.Thread.Sleep(ahead);
			}
		}
	}

	//--------------------------------------------------------------------------
	// Commands
	//--------------------------------------------------------------------------
	public const string Help = "commands: wait SECONDS | click NAME | gui TEXT | tap X Y | drag X1 Y1 X2 Y2 | key KEYCODE | "
		+ "slider NAME VALUE | toggle NAME | pause | resume | screen | quit";

	// Runs one typed command; false once the game has quit.
	public bool Run(string line)
	{
		// Null separators split on white space into at most two parts, so the argument keeps its
		// inner spaces, as names need.
		string[] words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # are not echoed and run nothing.
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return true;
		}
		string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
		// A word that is not an invariant-culture number becomes NaN, so "tap 10 x" is refused by
		// Numbers.
		float[] n = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
			.Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
		output.WriteLine("> " + line.Trim());
		switch (words[0])
		{
		case "wait":
			// A missing or unreadable number waits 1 second.
			Wait(n.Length == 1 && !float.IsNaN(n[0]) ? n[0] : 1.0f);
			break;
		case "click":
			Click(arg);
			break;
		case "gui":
			GUI.Click(arg);
			EngineLoop.Frame();
			// A click still pending after the frame found no button, and it is withdrawn before
			// the message.
			if (GUI.ClickPending)
			{
				GUI.Click(null);
				output.WriteLine("no gui button \"" + arg + "\" on the screen");
			}
			// The next frame draws what the click changed.
			EngineLoop.Frame();
			break;
		case "tap":
			if (Numbers(n, 2))
			{
				Touch(new Vector3(n[0], n[1]), new Vector3(n[0], n[1]));
			}
			break;
		case "drag":
			if (Numbers(n, 4))
			{
				Touch(new Vector3(n[0], n[1]), new Vector3(n[2], n[3]));
			}
			break;
		case "key":
			// Case is ignored, and a number is also taken as a key value.
			if (Enum.TryParse(arg, true, out KeyCode key))
			{
				Input.HoldKey(key);
				EngineLoop.Frame();
			}
			else
			{
				output.WriteLine("no key " + arg);
			}
			break;
		case "slider":
			Slider(arg);
			break;
		case "toggle":
			Toggle(arg);
			break;
		case "pause":
			EngineLoop.Pause(true);
			break;
		case "resume":
			EngineLoop.Pause(false);
			EngineLoop.Frame();
			break;
		case "screen":
			output.Write(Screen());
			break;
		case "quit":
			Close();
			// This returns without the quit check below.
			return false;
		default:
			output.WriteLine(Help);
			break;
		}
		// Any command may end the game, and then the device closes it too.
		if (EngineLoop.QuitRequested)
		{
			Close();
			return false;
		}
		return true;
	}

	// The device closes the game: it goes to the background first, then ends.
	public void Close()
	{
		// Only a game that has not asked to quit is sent to the background first.
		if (!EngineLoop.QuitRequested)
		{
			EngineLoop.Pause(true);
		}
		EngineLoop.Quit();
	}

	bool Numbers(float[] n, int count)
	{
		// Exactly count numbers are needed, so extra ones are refused as well.
		if (n.Length == count && !n.Any(float.IsNaN))
		{
			return true;
		}
		output.WriteLine("give " + count + " numbers (screen pixels, from the bottom left)");
		return false;
	}

	// The finger goes down at from, moves to to at most 20 pixels a frame, and lifts.
	void Touch(Vector3 from, Vector3 to)
	{
		// A drag of 100 pixels takes 5 moves. A tap skips the moves and gives one down frame and
		// one up frame.
		int steps = Mathf.Max(1, Mathf.RoundToInt(Vector3.Distance(from, to) / 20.0f));
		Input.Touch(true, from);
		EngineLoop.Frame();
		if (from != to)
		{
			for (int i = 1; i <= steps; i++)
			{
				Input.Touch(true, Vector3.Lerp(from, to, (float)i / steps));
				EngineLoop.Frame();
			}
		}
		Input.Touch(false, to);
		EngineLoop.Frame();
	}

	void Click(string name)
	{
		GameObject go = FindShown(name, g => g.GetComponent<UIButton>() != null);
		if (go == null)
		{
			return;
		}
		UIButton button = go.GetComponent<UIButton>();
		// A disabled button still gets the messages, and only a note is written.
		if (!button.isEnabled)
		{
			output.WriteLine(name + " is disabled");
		}
		// The press goes down, then up, then the click, each as a message.
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		EngineLoop.Frame();
	}

	void Toggle(string name)
	{
		GameObject go = FindShown(name, g => g.GetComponent<UIToggle>() != null);
		if (go != null)
		{
			go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			EngineLoop.Frame();
		}
	}

	void Slider(string arg)
	{
		// The value follows the last space, so "music volume 0.5" names "music volume". The value
		// is not clamped here.
		int space = arg.LastIndexOf(' ');
		float value = 0.0f;
		if (space < 0 || !float.TryParse(arg.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			output.WriteLine("give a slider's name and a value from 0 to 1");
			return;
		}
		string name = arg.Substring(0, space).Trim();
		GameObject go = FindShown(name, g => g.GetComponent<UISlider>() != null);
		if (go != null)
		{
			UISlider slider = go.GetComponent<UISlider>();
			slider.value = value;
			// This calls the callback the slider runs when a drag ends, as if the finger had let
			// go.
			if (slider.onDragFinished != null)
			{
				slider.onDragFinished();
			}
			EngineLoop.Frame();
		}
	}

	// An object on the screen whose name, the end of whose path, or the text of whose own label is the
	// given name ("(Clone)" left out).
	GameObject FindShown(string name, Func<GameObject, bool> kind)
	{
		// A name or path match anywhere on the screen wins over a label match. The label is the
		// first one in the object or below it, compared with its colour tags.
		GameObject found = Shown().FirstOrDefault(g => kind(g) && (Clean(g.name) == name || PathOf(g).EndsWith("/" + name)))
			?? Shown().FirstOrDefault(g => kind(g) && g.GetComponentInChildren<UILabel>() != null && g.GetComponentInChildren<UILabel>().text == name);
		if (found == null)
		{
			output.WriteLine("no " + name + " on the screen");
		}
		return found;
	}

	static string Clean(string name)
	{
		// Every "(Clone)" in the name is dropped, not only a trailing one.
		return name.Replace("(Clone)", string.Empty);
	}

	static string PathOf(GameObject go)
	{
		string path = Clean(go.name);
		for (Transform t = go.transform.parent; t != null; t = t.parent)
		{
			path = Clean(t.name) + "/" + path;
		}
		return path;
	}

	// The active objects, in the order they are laid out.
	static IEnumerable<GameObject> Shown()
	{
		return EngineLoop.Roots.SelectMany(Walk);
	}

	static IEnumerable<GameObject> Walk(GameObject go)
	{
		// An inactive object hides its whole subtree.
		if (!go.activeSelf)
		{
			yield break;
		}
		yield return go;
		foreach (Transform child in go.transform)
		{
			foreach (GameObject g in Walk(child.gameObject))
			{
				yield return g;
			}
		}
	}

	//--------------------------------------------------------------------------
	// What the screen shows
	//--------------------------------------------------------------------------
	public string Screen()
	{
		var lines = new List<KeyValuePair<GameObject, string>>();
		foreach (GameObject go in Shown())
		{
			UIRect rect = go.GetComponent<UIRect>();
			// Only this object's lines are dropped, and its children are still listed.
			if (rect != null && rect.finalAlpha < 0.01f)
			{
				continue;
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				string text = Describe(c);
				if (text != null)
				{
					lines.Add(new KeyValuePair<GameObject, string>(go, text));
				}
			}
		}

		var sb = new StringBuilder();
		sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "== screen: {0}, {1:0.0} s ==", EngineLoop.ActiveSceneName, Time.time));
		// A name is repeated only when it belongs to two or more objects. One object with several
		// components does not count.
		var names = lines.GroupBy(l => Clean(l.Key.name)).Where(g => g.Select(l => l.Key).Distinct().Count() > 1).Select(g => g.Key);
		var repeated = new HashSet<string>(names);
		foreach (var line in lines)
		{
			GameObject go = line.Key;
			string name = Clean(go.name);
			if (repeated.Contains(name) && go.transform.parent != null)
			{
				name = Clean(go.transform.parent.name) + "/" + name;
			}
			// Each line is a format with the name as {0}, which is why Describe doubles braces in
			// label text.
			sb.AppendLine(string.Format(line.Value, name));
		}
		foreach (string line in GUI.Lines)
		{
			sb.AppendLine(Shorten(line));
		}
		foreach (string item in Items())
		{
			sb.AppendLine(item);
		}
		return sb.ToString();
	}

	static string Describe(Component c)
	{
		switch (c)
		{
		case UILabel label:
			// Colour tags such as [ff0000] and [-] are removed, and line breaks show as " / ".
			return "label {0}: " + Regex.Replace(label.text ?? "", @"\[[0-9A-Fa-f]{6}\]|\[-\]", "").Replace("\n", " / ").Replace("{", "{{").Replace("}", "}}");
		case UISprite sprite:
			return string.IsNullOrEmpty(sprite.spriteName) ? null : "sprite {0}: " + sprite.spriteName;
		case UISlider slider:
			return "slider {0}: " + slider.value.ToString("0.00", CultureInfo.InvariantCulture);
		case UIButton button:
			return "button {0}" + (button.isEnabled ? "" : " (disabled)");
		case UIToggle toggle:
			return "toggle {0}: " + (toggle.value ? "on" : "off");
		}
		return null;
	}

	// A long text in a GUI scroll view shows its first lines, or its last ones when held at the end.
	static string Shorten(string line)
	{
		const int Keep = 12;
		string[] parts = line.Split('\n');
		if (parts.Length <= Keep)
		{
			return line.Replace("\n", Environment.NewLine + "    ");
		}
		bool end = line.StartsWith("gui label (end)");
		// Without a colon, IndexOf gives -1 and the head is empty.
		string head = line.Substring(0, line.IndexOf(':') + 1);
		IEnumerable<string> kept = end ? parts.Skip(parts.Length - Keep) : parts.Take(Keep).Skip(1);
		return head + (end ? " ..." : " " + parts[0].Substring(head.Length).Trim()) + Environment.NewLine + "    "
			+ string.Join(Environment.NewLine + "    ", kept) + (end ? "" : Environment.NewLine + "    ...");
	}

	// Each animal or meat on the pen, with where it shows on the screen.
	static IEnumerable<string> Items()
	{
		GameObject cameraObject = GameObject.Find("Main Camera");
		Camera camera = cameraObject == null ? null : cameraObject.GetComponent<Camera>();
		GlobalObjects global = UnityEngine.Object.FindObjectOfType<GlobalObjects>();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Item"))
		{
			Unit unit = go.GetComponent<Unit>();
			// Without a main camera no item is listed.
			if (unit == null || camera == null)
			{
				continue;
			}
			string id = unit.SaveUnitData != null && unit.SaveUnitData.ofs >= 0 && global != null
				? global.UD.GetUnitInfo(unit.SaveUnitData).unitId : Clean(go.name);
			Vector3 p = camera.WorldToScreenPoint(go.transform.position);
			// The position is in the same bottom-left screen pixels that tap and drag take.
			yield return string.Format(CultureInfo.InvariantCulture, "item {0} {1}{2} at ({3:0}, {4:0})",
				id, unit.St, unit.DebugMode ? " (debug)" : "", p.x, p.y);
		}
	}
}

// The start: does the engine's part for the console. It builds the menu (level 0) and the twelve level scenes in code,
// runs the frames of the engine stand-in and turns the commands typed on standard input into a player's input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		// The settings file sits in a folder under the user's local application data, and
		// SpecialFolderOption.Create makes that base folder if it is missing.
		PlayerPrefs.path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "HelloComputer", "prefs.txt");
		Begin();
		// Reads one command per line until the game quits or standard input ends, when ReadLine
		// returns null.
		for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
			Command(line);
	}

	public static void Begin()
	{
		// With the invariant culture, printed positions use a dot as the decimal separator, as
		// Number parses them.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.quit = false;
		// The builder must be set before Load(0), which builds the menu scene through it.
		Engine.build = Build;
		Engine.Load(0);
		Wait(0);
		Print();
	}

	public static void Command(string line)
	{
		// Empty entries are dropped, so extra spaces are allowed; a blank line gives no words,
		// FirstOrDefault returns null and the default case reports it.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float x = 0, y = 0;
		switch (w.FirstOrDefault())
		{
		case "level" when w.Length == 2: Click("btnLevel" + w[1]); break;
		case "refresh" or "wizard" or "menu" or "exit" or "clear" or "task" when w.Length == 1:
			// Makes the button name from the word with its first letter raised: "refresh" becomes
			// "btnRefresh".
			Click("btn" + char.ToUpper(w[0][0]) + w[0][1..]);
			break;
		// "sound" flips the btnOptions toggle.
		case "sound" when w.Length == 1: Click("btnOptions"); break;
		case "escape" when w.Length == 1:
			// The escape key is held for exactly one frame, then cleared.
			Input.keys.Add("escape");
			Wait(0);
			Input.keys.Clear();
			break;
		case "tap" when w.Length == 2:
			Press(w[1]);
			Release();
			break;
		// If either coordinate fails to parse, the guard is false and the default case reports the
		// line.
		case "drag" when w.Length == 4 && Number(w[2], out x) && Number(w[3], out y): Drag(w[1], new Vector2(x, y)); break;
		case "wait" when w.Length == 2 && Number(w[1], out x): Wait(x); break;
		default:
			Console.WriteLine("unknown command: " + line);
			// Returning skips the half-second wait and the print below.
			return;
		}
		// After each command, half a second of frames runs before the state is printed.
		Wait(0.5f);
		if (!Engine.quit)
			Print();
	}

	static bool Number(string s, out float f) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);

	// Lets the frames of so many seconds pass, at least one, until the program quits.
	static void Wait(float seconds)
	{
		// The i == 0 test forces one frame: with a deltaTime of 0.02, Wait(0) runs 1 frame and
		// Wait(0.5) runs 25.
		for (int i = 0; (i == 0 || i < seconds / Time.deltaTime) && !Engine.quit; i++)
			Engine.Frame();
	}

	// A click on a shown and enabled button or toggle, as the player's pointer would make it.
	static void Click(string name)
	{
		Selectable s = GameObject.Find(name)?.GetComponent<Selectable>();
		// A missing object, or a Selectable that is not enabled, takes no click.
		if (s is not { enabled: true })
			return;
		if (s is Toggle toggle)
			toggle.isOn = !toggle.isOn;
		else
			((Button)s).onClick();
	}

	/// <summary>
	/// The pointer is kept in screen coordinates, so a world point goes through the main camera.
	/// </summary>
	static void Point(Vector2 world) => Input.mousePosition = Camera.main.WorldToScreenPoint(world);

	/// <summary>
	/// Puts the pointer on the object and holds it for one frame; if no object has that name,
	/// nothing is pressed and null is returned.
	/// </summary>
	static GameObject Press(string name)
	{
		GameObject g = GameObject.Find(name);
		if (g != null)
		{
			Point(g.transform.position);
			Input.mouseHeld = true;
			Wait(0);
		}
		return g;
	}

	static void Release()
	{
		Input.mouseHeld = false;
		Wait(0);
	}

	// Presses on the card, moves the pointer to the point over ten frames, holds it until the card stops, releases.
	static void Drag(string name, Vector2 to)
	{
		GameObject g = Press(name);
		if (g == null)
			return;
		Vector2 from = g.transform.position;
		for (int i = 1; i <= 10; i++)
		{
			// Moves in a straight line: from (0, 0) to (2, 1), step 5 gives (1, 0.5).
			Point(new Vector2(from.x + (to.x - from.x) * i / 10, from.y + (to.y - from.y) * i / 10));
			Wait(0);
		}
		// Waits until the card's position is the same over one frame; last starts at the origin,
		// so a card already there ends the loop at once.
		for (Vector3 last = default; last != g.transform.position;)
		{
			last = g.transform.position;
			Wait(0);
		}
		Release();
	}

	static void Print()
	{
		Toggle task = GameObject.Find("btnTask")?.GetComponent<Toggle>();
		bool theme = Engine.scene.Any(g => g.GetComponent<AudioSource>() is { enabled: true });
		Console.WriteLine($"== level {Application.loadedLevel}; main theme {(theme ? "plays" : "silent")}"
			+ (task == null ? "" : "; task panel " + (task.isOn ? "shown" : "hidden")));
		foreach (Text t in Engine.scene.Select(g => g.GetComponent<Text>()).Where(t => t is { text.Length: > 0 }))
			Console.WriteLine($"{t.name}: {t.text}");
		// Buttons are grouped by activeSelf; a missing group yields an empty sequence, so Join
		// prints nothing.
		var buttons = Engine.scene.Select(g => g.GetComponent<Selectable>()).Where(s => s != null)
			.ToLookup(s => s.gameObject.activeSelf, s => s.name + (s.enabled ? "" : " (disabled)"));
		Console.WriteLine($"buttons shown: {string.Join(", ", buttons[true])}; hidden: {string.Join(", ", buttons[false])}");
		foreach (Tile t in Engine.scene.Select(g => g.GetComponent<Tile>()).Where(t => t != null))
			Console.WriteLine($"{t.name} at ({t.transform.position.x:0.00}, {t.transform.position.y:0.00}){(t.placed ? ", placed" : "")}"
				+ $"{(t.rotated ? ", rotated" : "")}, {(t.transform.GetChild(1).GetComponent<Renderer>().enabled ? "back" : "front")} shows");
	}

	static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

	static GameObject Card(string name, Transform parent)
	{
		GameObject g = new GameObject(name);
		g.AddComponent<SpriteRenderer>();
		g.transform.SetParent(parent);
		return g;
	}

	// Sets a script's inspector fields: each to the scene's object of that name, each AudioClip to a clip of that name.
	static void Bind(Component script)
	{
		foreach (FieldInfo f in script.GetType().GetFields())
		{
			// Only public fields are set, each matched to an object of the same name.
			GameObject g = Engine.scene.Find(o => o.name == f.Name);
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(script, new AudioClip { name = f.Name });
			else if (g != null)
				f.SetValue(script, f.FieldType == typeof(GameObject) ? g : g.GetComponent(f.FieldType.Name));
		}
	}

	// The scenes: the tiles and the GameMenu are added, and so start, before the camera's GameLogic.
	static void Build(int level)
	{
		// The listeners below read menu when they are called, so they work once it is assigned
		// further down.
		GameMenu menu = null;
		List<GameObject> tiles = new List<GameObject>();
		Add<Text>("Header");
		Toggle options = Add<Toggle>("btnOptions");
		options.onValueChanged += () => menu.ToggleOptions(options);
		if (level == 0)
		{
			for (int i = 1; i <= 12; i++)
			{
				// Each listener keeps its own copy; with i, all would see the loop's final value.
				int n = i;
				Add<Button>("btnLevel" + n).onClick += () => menu.LevelButtonPress(n);
			}
			Add<Button>("btnExit").onClick += () => menu.MenuButtonPress(4);
			Add<Button>("btnClear").onClick += () => menu.io.ClearData();
		}
		else
		{
			foreach (string name in new[] { "Task", "TaskHeader", "IOsystem", "IsAudio", "TWizard", "Function", "Correct", "Wrong", "PlacedRotated" })
				Add<Text>(name);
			Toggle task = Add<Toggle>("btnTask");
			// The toggle is turned on before its listener is added, so no call reaches the menu
			// while it is still null.
			task.isOn = true;
			task.onValueChanged += () => menu.ToggleTaskPress(task);
			string[] buttons = { "btnRefresh", "btnWizard", "btnMenu" };
			for (int i = 0; i < 3; i++)
			{
				int n = i + 1;
				Add<Button>(buttons[i]).onClick += () => menu.MenuButtonPress(n);
			}
			Add<SpriteRenderer>("backlight");
			Add<SpriteRenderer>("GameField");
			for (int i = 0; i < 6; i++)
			{
				GameObject tile = new GameObject("tile" + (i + 1));
				// Six tiles in a row at y = 2.5, from x = -3.5 to 3.5 and 1.4 apart; the 1.38
				// collider leaves a small gap between neighbours.
				tile.transform.position = new Vector3(-3.5f + 1.4f * i, 2.5f, 0);
				tile.AddComponent<Tile>();
				tile.AddComponent<BoxCollider2D>().size = new Vector2(1.38f, 1.38f);
				// The shadow hangs under the front card.
				Card("shadow", Card("front", tile.transform).transform);
				Card("back", tile.transform);
				tiles.Add(tile);
			}
		}
		GameObject camera = new GameObject("Main Camera");
		menu = Add<GameMenu>("GameMenu");
		menu.MainCamera = camera;
		camera.AddComponent<Camera>();
		GameLogic gl = camera.AddComponent<GameLogic>();
		gl.Tiles = tiles;
		// Bind runs after every object has been added, so each name can be found.
		Bind(gl);
		Bind(camera.AddComponent<IO>());
		// Only the menu gets an AudioSource, so Print reports the main theme as playing only at
		// level 0.
		if (level == 0)
			camera.AddComponent<AudioSource>();
	}
}

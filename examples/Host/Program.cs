using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// The engine's part of a run: registers the scenes, loads Login and runs frames of 1/60 s as the
/// typed commands ask, until quit, the end of the input or Application.Quit. PlayerPrefs are kept
/// in playerprefs.txt in the current directory, so a save outlives the run.
/// </summary>
public static class Host
{
	const float frameTime = 1f / 60f;
	const string usage = "commands: click X Y (world units) | drag X1 Y1 X2 Y2 | key NAME | frames N | show | quit";

	public static void Main(string[] args)
	{
		EngineHost.playerPrefsFile = "playerprefs.txt";
		Scenes.register();
		// The scene to start at, as opening it in Unity would: Login unless one is named.
		EngineHost.loadScene(args.Length > 0 ? args[0] : "Login");
		frames(1);
		string line;
		while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			try
			{
				if (words[0] == "click")
					click(new Vector3(number(words[1]), number(words[2]), 0f));
				else if (words[0] == "drag")
					drag(new Vector3(number(words[1]), number(words[2]), 0f), new Vector3(number(words[3]), number(words[4]), 0f));
				else if (words[0] == "key")
				{
					EngineHost.pressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
					frames(1);
				}
				else if (words[0] == "frames")
					frames(int.Parse(words[1], CultureInfo.InvariantCulture));
				else if (words[0] == "show")
					show();
				else if (words[0] == "quit")
					return;
				else
					Console.WriteLine(usage);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine(usage);
			}
		}
		if (EngineHost.quitRequested)
			Console.WriteLine("(the game quit)");
	}

	static float number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Frames until the count is run or the game quits.
	/// </summary>
	static void frames(int count)
	{
		for (int i = 0; i < count && !EngineHost.quitRequested; i++)
			EngineHost.step(frameTime);
	}

	/// <summary>
	/// The button pressed over the point for a frame and released the next.
	/// </summary>
	static void click(Vector3 world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		EngineHost.setMouse(screen, true);
		frames(1);
		EngineHost.setMouse(screen, false);
		frames(1);
	}

	/// <summary>
	/// The button pressed over the first point, held while the mouse moves to the second over a
	/// few frames, and released there.
	/// </summary>
	public static void drag(Vector3 from, Vector3 to)
	{
		Vector3 start = Camera.main.WorldToScreenPoint(from);
		Vector3 end = Camera.main.WorldToScreenPoint(to);
		EngineHost.setMouse(start, true);
		frames(2);
		EngineHost.setMouse(Vector3.Lerp(start, end, 0.5f), true);
		frames(2);
		EngineHost.setMouse(end, true);
		frames(2);
		EngineHost.setMouse(end, false);
		frames(1);
	}

	/// <summary>
	/// What each active text mesh shows (its committed text), then each visible piece of the map
	/// and of the board (tiles with their type), at their world positions.
	/// </summary>
	static void show()
	{
		Console.WriteLine("--- " + Application.loadedLevelName);
		foreach (tk2dTextMesh mesh in EngineHost.findAll<tk2dTextMesh>())
		{
			if (mesh.committedText != "")
				print(mesh, mesh.committedText);
		}
		foreach (GridPiece piece in EngineHost.findAll<GridPiece>())
		{
			if (piece.isVisible)
				print(piece, "[" + piece.GetType().Name + "]");
		}
		foreach (MatchPiece piece in EngineHost.findAll<MatchPiece>())
		{
			SpriteRenderer sprite = piece.GetComponentInChildren<SpriteRenderer>();
			if (sprite == null || !sprite.enabled || sprite.color.a <= 0f)
				continue;
			MatchTile tile = piece as MatchTile;
			print(piece, "[" + piece.GetType().Name + (tile != null ? " " + tile.matchType : "") + "]");
		}
	}

	static void print(Component shown, string what)
	{
		Vector3 p = shown.transform.position;
		string where = string.Format(CultureInfo.InvariantCulture, "{0,7:0.##} {1,7:0.##}  ", p.x, p.y);
		Console.WriteLine(where + what.Replace("\n", "\n" + new string(' ', where.Length)));
	}
}

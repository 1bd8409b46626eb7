using UnityEngine;
using System;
using System.IO;
using Xunit;

// The engine stand-in is one world per process: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh world with its own Resources root (the game's data files copied in)
/// and its own PlayerPrefs file, both removed afterwards.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string _root;
	protected readonly string _resources;

	protected GameTest()
	{
		EngineHost.reset();
		_root = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		_resources = Path.Combine(_root, "Resources");
		string gameResources = Path.Combine(AppContext.BaseDirectory, "Resources");
		foreach (string file in Directory.GetFiles(gameResources, "*", SearchOption.AllDirectories))
			writeResource(Path.GetRelativePath(gameResources, file), File.ReadAllText(file));
		EngineHost.resourcesRoot = _resources;
		EngineHost.playerPrefsFile = Path.Combine(_root, "prefs.txt");
	}

	/// <summary>
	/// A file of the test's own under its Resources root, e.g. "town/townintro.txt".
	/// </summary>
	protected void writeResource(string path, string text)
	{
		string full = Path.Combine(_resources, path);
		Directory.CreateDirectory(Path.GetDirectoryName(full));
		File.WriteAllText(full, text);
	}

	protected static void frames(int count, float deltaTime = 1f / 60f)
	{
		for (int i = 0; i < count; i++)
			EngineHost.step(deltaTime);
	}

	/// <summary>
	/// A child at the origin of its parent; under an inactive parent it gets no messages yet.
	/// </summary>
	protected static GameObject child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	protected static tk2dTextMesh text(GameObject parent, string name)
	{
		return child(parent, name).AddComponent<tk2dTextMesh>();
	}

	/// <summary>
	/// The mouse pressed over a world point for a frame and released the next.
	/// </summary>
	protected static void click(Vector3 world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		EngineHost.setMouse(screen, true);
		frames(1);
		EngineHost.setMouse(screen, false);
		frames(1);
	}

	public void Dispose()
	{
		EngineHost.reset();
		try
		{
			Directory.Delete(_root, true);
		}
		catch (IOException)
		{
		}
	}
}

// Stand-in for Unity 4's engine: Application (scene loads, quit), AsyncOperation, Time and Screen.

namespace UnityEngine
{
	public static class Application
	{
		internal static int _loadedLevel = -1;
		internal static string _loadedLevelName = "";

		/// <summary>
		/// The index of the scene last loaded, in the order scenes were registered; -1 for none.
		/// </summary>
		public static int loadedLevel { get { return _loadedLevel; } }
		public static string loadedLevelName { get { return _loadedLevelName; } }

		public static bool isMobilePlatform { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Loads the scene at the end of this frame.
		/// </summary>
		public static void LoadLevel(string name)
		{
			EngineHost.requestLoad(name, null);
		}

		public static void LoadLevel(int index)
		{
			string name = levelName(index);
			if (name != null)
				EngineHost.requestLoad(name, null);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			EngineHost.requestLoad(levelName, op);
			return op;
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation();
			string name = levelName(index);
			if (name != null)
				EngineHost.requestLoad(name, op);
			return op;
		}

		static string levelName(int index)
		{
			if (index < 0 || index >= EngineHost.sceneCount)
			{
				Debug.LogError("Level index " + index + " is out of range.");
				return null;
			}
			return EngineHost.sceneName(index);
		}

		public static void Quit()
		{
			EngineHost.quitRequested = true;
		}
	}

	/// <summary>
	/// A scene load under way: done once the scene has loaded at the end of the frame.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;

		public bool isDone { get { return _isDone; } }
		public float progress { get { return _isDone ? 1f : 0f; } }
	}

	/// <summary>
	/// Stepped by EngineHost.step, not the wall clock, so runs repeat.
	/// </summary>
	public static class Time
	{
		static float _timeScale = 1f;

		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value; }
		}

		internal static void advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * _timeScale;
			smoothDeltaTime = deltaTime;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
		}

		internal static void reset()
		{
			_timeScale = 1f;
			deltaTime = 0f;
			time = 0f;
			unscaledDeltaTime = 0f;
			unscaledTime = 0f;
			realtimeSinceStartup = 0f;
			smoothDeltaTime = 0f;
			frameCount = 0;
		}
	}

	/// <summary>
	/// The window the game runs in: 1024 by 768 pixels.
	/// </summary>
	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}
}

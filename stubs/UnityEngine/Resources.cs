// Stand-in for Unity 4's engine: Resources.Load (registered prefabs and text files) and TextAsset.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, null); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// A prefab registered under path (any case) if it fits the type; else, for TextAsset (or no type),
		/// the file &lt;resourcesRoot&gt;/&lt;path&gt;.&lt;any extension&gt; matched case-insensitively; else null.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object prefab = EngineHost.findPrefab(path);
			if ((object)prefab != null && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(prefab)))
				return prefab;
			if (systemTypeInstance != null && !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return null;
			string file = findFile(path);
			if (file == null)
				return null;
			TextAsset asset = new TextAsset(File.ReadAllText(file));
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		static string findFile(string path)
		{
			string dir = EngineHost.resourcesRoot;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (dir == null || !Directory.Exists(dir))
					return null;
				bool last = i == parts.Length - 1;
				string[] entries = last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
				Array.Sort(entries, StringComparer.Ordinal);
				string found = null;
				foreach (string entry in entries)
				{
					string name = last ? Path.GetFileNameWithoutExtension(entry) : Path.GetFileName(entry);
					if (string.Equals(name, parts[i], StringComparison.OrdinalIgnoreCase) && !entry.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
					{
						found = entry;
						break;
					}
				}
				if (found == null)
					return null;
				dir = found;
			}
			return dir;
		}
	}

	public class TextAsset : Object
	{
		readonly string _text;

		internal TextAsset(string text)
		{
			_text = text;
		}

		public string text { get { return _text; } }
	}
}

// Stand-in for Unity 4's engine: PlayerPrefs, kept in memory and saved to EngineHost.playerPrefsFile.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// The file holds one key a line: a type letter (i, f or s), a tab, the key, a tab, the value; key and
	/// value escape backslash, tab, newline and carriage return as \\, \t, \n, \r.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return _values.ContainsKey(key); }

		public static int GetInt(string key)
		{
			object v;
			return _values.TryGetValue(key, out v) && v is int ? (int)v : 0;
		}

		public static string GetString(string key)
		{
			object v;
			return _values.TryGetValue(key, out v) && v is string ? (string)v : "";
		}

		public static void SetInt(string key, int value) { _values[key] = value; }
		public static void SetString(string key, string value) { _values[key] = value ?? ""; }
		public static void DeleteKey(string key) { _values.Remove(key); }

		public static void Save()
		{
			string path = EngineHost.playerPrefsFile;
			if (path == null)
				return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in _values)
			{
				string type, text;
				if (kv.Value is int)
				{
					type = "i";
					text = ((int)kv.Value).ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					type = "s";
					text = (string)kv.Value;
				}
				sb.Append(type).Append('\t').Append(escape(kv.Key)).Append('\t').Append(escape(text)).Append('\n');
			}
			File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
		}

		internal static void clear()
		{
			_values.Clear();
		}

		internal static void load(string path)
		{
			foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = unescape(parts[1]), text = unescape(parts[2]);
				if (parts[0] == "i")
					_values[key] = int.Parse(text, CultureInfo.InvariantCulture);
				else
					_values[key] = text;
			}
		}

		static string escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c != '\\' || i + 1 == s.Length)
				{
					sb.Append(c);
					continue;
				}
				char n = s[++i];
				sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return sb.ToString();
		}
	}
}

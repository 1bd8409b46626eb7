using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Shared helpers: random picks and shuffles, colour helpers and the save strings. Every random
/// draw goes through UnityEngine.Random, so a run with the same Random.seed repeats exactly.
/// The forms taking "this" also work as extension methods, e.g. list.getRandom().
/// </summary>
public static class GlobalFuncs {
	
	// Separates the entries of every save string, as the readers in PersistentHubManager split them.
	const char listSeparator = ',';
	// Escapes a separator or itself inside a set entry, so any set reads back unchanged.
	const char escapeChar = '\\';
	
	
	/// <summary>
	/// One uniformly chosen entry; an empty list throws, so callers check the count first.
	/// </summary>
	public static T getRandom<T>(this IList<T> items) {
		return items[UnityEngine.Random.Range(0, items.Count)];
	}
	
	/// <summary>
	/// Lets GlobalFuncs.getRandom(list) pick from the list, where the params form would take the
	/// list itself as its one entry.
	/// </summary>
	public static T getRandom<T>(this List<T> items) {
		return items[UnityEngine.Random.Range(0, items.Count)];
	}
	
	/// <summary>
	/// Takes an array or loose arguments, e.g. getRandom(Dir.UP, Dir.DOWN).
	/// </summary>
	public static T getRandom<T>(params T[] items) {
		return items[UnityEngine.Random.Range(0, items.Length)];
	}
	
	/// <summary>
	/// Fisher-Yates shuffle in place: every order is equally likely.
	/// </summary>
	public static void shuffle<T>(this IList<T> items) {
		for (int i = items.Count - 1; i > 0; i--) {
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = items[i];
			items[i] = items[j];
			items[j] = temp;
		}
	}
	
	/// <summary>
	/// Swaps two random entries the given number of times, so few swaps leave the order partly as
	/// it was. Callers pass a multiple of the count for a well mixed result.
	/// </summary>
	public static void partialShuffle<T>(IList<T> items, int swaps) {
		for (int i = 0; i < swaps; i++) {
			int a = UnityEngine.Random.Range(0, items.Count);
			int b = UnityEngine.Random.Range(0, items.Count);
			T temp = items[a];
			items[a] = items[b];
			items[b] = temp;
		}
	}
	
	
	/// <summary>
	/// The same colour with its alpha replaced.
	/// </summary>
	public static Color alphaColor(this Color color, float alpha) {
		return new Color(color.r, color.g, color.b, alpha);
	}
	
	/// <summary>
	/// 2D Toolkit's inline colour code "^CRRGGBBAA": text after it in a text mesh takes this
	/// colour, e.g. white gives "^CFFFFFFFF". Channels are clamped to 0..1 and rounded to bytes.
	/// </summary>
	public static string ColorToStr(Color color) {
		return string.Format("^C{0:X2}{1:X2}{2:X2}{3:X2}", colorByte(color.r), colorByte(color.g), colorByte(color.b), colorByte(color.a));
	}
	
	static int colorByte(float channel) {
		return Mathf.RoundToInt(Mathf.Clamp(channel, 0.0f, 1.0f) * 255.0f);
	}
	
	
	/// <summary>
	/// Entries joined by commas, a comma or backslash inside an entry escaped with a backslash.
	/// The empty set gives the empty string; stringListToSet reads it back.
	/// </summary>
	public static string setToStringList(HashSet<string> set) {
		StringBuilder builder = new StringBuilder();
		foreach (string entry in set) {
			if (builder.Length > 0) {
				builder.Append(listSeparator);
			}
			foreach (char c in entry) {
				if (c == listSeparator || c == escapeChar) {
					builder.Append(escapeChar);
				}
				builder.Append(c);
			}
		}
		return builder.ToString();
	}
	
	/// <summary>
	/// Reads what setToStringList wrote. An empty or null string is the empty set.
	/// </summary>
	public static HashSet<string> stringListToSet(string stringList) {
		HashSet<string> set = new HashSet<string>();
		if (stringList == null || stringList == string.Empty) {
			return set;
		}
		StringBuilder entry = new StringBuilder();
		bool escaped = false;
		foreach (char c in stringList) {
			if (escaped) {
				entry.Append(c);
				escaped = false;
			} else if (c == escapeChar) {
				escaped = true;
			} else if (c == listSeparator) {
				set.Add(entry.ToString());
				entry.Length = 0;
			} else {
				entry.Append(c);
			}
		}
		set.Add(entry.ToString());
		return set;
	}
	
	
	/// <summary>
	/// One entry per held item in slot order: "id" for a single item, "id-quantity" otherwise,
	/// comma separated; an empty inventory gives the empty string. PersistentHubManager reads
	/// this back with loadInventoryFromString.
	/// </summary>
	public static string inventoryToStringList(Inventory inventory) {
		return itemsToStringList(inventory.allItems());
	}
	
	/// <summary>
	/// Same entries as inventoryToStringList, read back by loadItemBankFromString.
	/// </summary>
	public static string itemBankToStringList(ItemBank bank) {
		return itemsToStringList(bank.allItems());
	}
	
	static string itemsToStringList(IEnumerable<InventoryItem> items) {
		List<string> entries = new List<string>();
		foreach (InventoryItem item in items) {
			if (item.quantity == 1) {
				entries.Add(item.itemID);
			} else {
				entries.Add(string.Format("{0}-{1}", item.itemID, item.quantity));
			}
		}
		return string.Join(listSeparator.ToString(), entries.ToArray());
	}
	
	/// <summary>
	/// The programIDs in slot order, comma separated, for loadProgramInventoryFromString.
	/// </summary>
	public static string programInventoryToStringList(ProgramInventory inventory) {
		return programsToStringList(inventory.allItems());
	}
	
	/// <summary>
	/// The programIDs in slot order, comma separated, for loadProgramBankFromString.
	/// </summary>
	public static string programBankToStringList(ProgramBank bank) {
		return programsToStringList(bank.allItems());
	}
	
	static string programsToStringList(IEnumerable<GameObject> programs) {
		List<string> entries = new List<string>();
		foreach (GameObject program in programs) {
			entries.Add(program.GetComponent<Program>().programID);
		}
		return string.Join(listSeparator.ToString(), entries.ToArray());
	}
	
	/// <summary>
	/// The enemyID of each pursuing enemy, comma separated; FollowingEnemyLookup gives back the
	/// prefab for each when the run is resumed.
	/// </summary>
	public static string followingEnemiesToStringList(HashSet<GridPiece> enemies) {
		List<string> entries = new List<string>();
		foreach (GridPiece enemy in enemies) {
			entries.Add((enemy as DungeonEnemy).enemyID);
		}
		return string.Join(listSeparator.ToString(), entries.ToArray());
	}
	
	
	/// <summary>
	/// The MatchType name of every cell, column by column (x outer, y inner), comma separated.
	/// </summary>
	public static string battleGridToStringList(MatchTile.MatchType[,] grid) {
		List<string> entries = new List<string>();
		for (int x = 0; x < grid.GetLength(0); x++) {
			for (int y = 0; y < grid.GetLength(1); y++) {
				entries.Add(grid[x, y].ToString());
			}
		}
		return string.Join(listSeparator.ToString(), entries.ToArray());
	}
	
	/// <summary>
	/// Reads what battleGridToStringList wrote into a width by height grid, which must be the size
	/// it was written from.
	/// </summary>
	public static MatchTile.MatchType[,] stringListToBattleGrid(int width, int height, string stringList) {
		MatchTile.MatchType[,] grid = new MatchTile.MatchType[width, height];
		string[] entries = stringList.Split(listSeparator);
		int index = 0;
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				grid[x, y] = (MatchTile.MatchType) Enum.Parse(typeof(MatchTile.MatchType), entries[index]);
				index++;
			}
		}
		return grid;
	}
}

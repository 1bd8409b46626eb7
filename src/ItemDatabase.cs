using UnityEngine;

/// <summary>
/// The item table: one row per item or program ID, with the columns "Type" ("program" for
/// programs), "Singular Name", "Cost", "Description" (COST in it stands for the cost) and
/// "Prefab", the Resources path of the object that holds the item.
/// </summary>
public class ItemDatabase {
	
	protected const string itemsFile = "items - 1";
	
	protected static CSVDict _itemsData = null;
	
	/// <summary>
	/// Parses the table; InitFuncs.onInit calls this once, before anything asks for an item.
	/// </summary>
	public static void loadDatabase() {
		_itemsData = CSVParser.parseCSVFile(itemsFile);
	}
	
	/// <summary>
	/// Returns null until the table is loaded, and for an unknown ID or column.
	/// </summary>
	public static string getAttribute(string itemID, string attributeName) {
		if (_itemsData == null) { return null; }
		return _itemsData.getAttribute(itemID, attributeName);
	}
	
	/// <summary>
	/// The prefab to instantiate for an item or program, loaded from the path in its "Prefab"
	/// column; null when there is none.
	/// </summary>
	public static GameObject getItem(string itemID) {
		string prefabPath = getAttribute(itemID, "Prefab");
		if (prefabPath == null || prefabPath == string.Empty) {
			return null;
		}
		return Resources.Load(prefabPath, typeof(GameObject)) as GameObject;
	}
}

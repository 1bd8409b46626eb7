using UnityEngine;

/// <summary>
/// The enemy table: one row per battle enemy ID (MatchEnemy.enemyID), with the columns "Behavior"
/// (how the enemy acts) and "Oncycleover" (what it does when the player's cycles run out).
/// </summary>
public class EnemyDatabase {
	
	protected const string enemiesFile = "enemies - 1";
	
	protected static CSVDict _enemiesData = null;
	
	/// <summary>
	/// Parses the table; InitFuncs.onInit calls this once.
	/// </summary>
	public static void loadDatabase() {
		_enemiesData = CSVParser.parseCSVFile(enemiesFile);
	}
	
	/// <summary>
	/// Returns null until the table is loaded, and for an unknown ID or column.
	/// </summary>
	public static string getAttribute(string enemyID, string attributeName) {
		if (_enemiesData == null) { return null; }
		return _enemiesData.getAttribute(enemyID, attributeName);
	}
}

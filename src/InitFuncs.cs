using UnityEngine;

/// <summary>
/// One-time set-up shared by every scene the game can start in: the hub, the dungeon and the
/// battle managers each call onInit first, and only the first call does the work.
/// </summary>
public class InitFuncs {
	
	protected static bool _initialized = false;
	
	/// <summary>
	/// Loads the item and enemy tables, which the saves, programs, items and battle enemies read.
	/// </summary>
	public static void onInit() {
		if (_initialized) {
			return;
		}
		_initialized = true;
		
		ItemDatabase.loadDatabase();
		EnemyDatabase.loadDatabase();
	}
}

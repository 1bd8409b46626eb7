/*
 * Persists game settings and per-slot progress in Unity PlayerPrefs; each slot key is the slot
 * index, a hyphen and a field name, so slot 2 uses keys like "2-tutorialsSeen". Each per-slot
 * getter and settings getter checks HasKey first, and when the key is absent it writes a default
 * and saves before returning it, so a read can create the key. Every setter writes and then calls
 * PlayerPrefs.Save right away. Set-valued fields are converted to and from strings by GlobalFuncs.
 * A separate group of unprefixed middleOfDungeon keys holds a snapshot of a run in progress,
 * guarded by the inMiddleOfDungeon flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO.IsolatedStorage;

/// <summary>
/// Every member is static and the constructor does nothing, so instances carry no state and callers
/// use the class name directly.
/// </summary>
public class SaveData {
	
	public SaveData () {
	}

	/// <summary>
	/// Booleans are stored as ints, 1 for true and 0 for false, and any nonzero stored value reads
	/// as true; on a fresh install the first call stores 0, so sound starts unmuted.
	/// </summary>
	public static bool isMuted() {
		if (PlayerPrefs.HasKey("muted")) {
			return PlayerPrefs.GetInt("muted") != 0;
		}
		
		// Writing the default makes the key exist, so every later call takes the HasKey branch and
		// returns the stored value.
		PlayerPrefs.SetInt("muted", 0);
		PlayerPrefs.Save();
		return false;
	}
	
	public static void setMute(bool muted) {
		PlayerPrefs.SetInt("muted", muted ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	public static bool shouldTryToLaunchFullscreen() {
		if (PlayerPrefs.HasKey("tryToLaunchFullscreen")) {
			return PlayerPrefs.GetInt("tryToLaunchFullscreen") != 0;
		}
		
		// Unlike mute, the default stored when the key is absent is 1, so a fresh install reports
		// true.
		PlayerPrefs.SetInt("tryToLaunchFullscreen", 1);//Initial default to launching fullscreen loosely
		PlayerPrefs.Save();
		return true;
	}
	
	public static void setLaunchFullscreen(bool launchFullscreen) {
		PlayerPrefs.SetInt("tryToLaunchFullscreen", launchFullscreen ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reading an unused slot writes "N-startedGame" as 0. doesDataExist checks
	/// "-completedDungeons" instead, so this read does not make the slot count as existing.
	/// </summary>
	public static bool hasStartedGame(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-startedGame")) {
			return PlayerPrefs.GetInt(saveIndex+"-startedGame") != 0;
		}
		
		PlayerPrefs.SetInt(saveIndex+"-startedGame", 0);
		PlayerPrefs.Save();
		return false;
	}

	public static void justStartedGame(int saveIndex) {
		// Sets the flag to 1 and saves; deleteData is what removes it again.
		PlayerPrefs.SetInt(saveIndex+"-startedGame", 1);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Deletes each listed per-slot key and then saves once. A new per-slot key must be added to
	/// this list, or it survives deletion and shows up in the next game started in this slot. The
	/// unprefixed middleOfDungeon snapshot keys are not touched here, even when the snapshot
	/// belongs to this slot.
	/// </summary>
	public static void deleteData(int saveIndex) {
		PlayerPrefs.DeleteKey(saveIndex+"-startedGame");
		PlayerPrefs.DeleteKey(saveIndex+"-unlockedRetreat");
		PlayerPrefs.DeleteKey(saveIndex+"-scanPuzzleSolved");//LEGACY
		PlayerPrefs.DeleteKey(saveIndex+"-permanentItems");
		PlayerPrefs.DeleteKey(saveIndex+"-tradedItems");
		PlayerPrefs.DeleteKey(saveIndex+"-completedDungeons");
		PlayerPrefs.DeleteKey(saveIndex+"-unlockedFiles");
		PlayerPrefs.DeleteKey(saveIndex+"-enemiesMet");
		PlayerPrefs.DeleteKey(saveIndex+"-tutorialsSeen");
		PlayerPrefs.DeleteKey(saveIndex+"-passwordsSeen");
		PlayerPrefs.DeleteKey(saveIndex+"-sequenceTriggers");
		PlayerPrefs.DeleteKey(saveIndex+"-inventory");
		PlayerPrefs.DeleteKey(saveIndex+"-itemBank");
		PlayerPrefs.DeleteKey(saveIndex+"-programInventory");
		PlayerPrefs.DeleteKey(saveIndex+"-programBank");
		PlayerPrefs.DeleteKey(saveIndex+"-numTimesSeenVirus");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Stored as a plain int; when the key is absent, 0 is written back and returned.
	/// </summary>
	public static int getNumTimesSeenVirus(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-numTimesSeenVirus")) {
			return PlayerPrefs.GetInt(saveIndex+"-numTimesSeenVirus");
		}

		PlayerPrefs.SetInt(saveIndex+"-numTimesSeenVirus", 0);
		PlayerPrefs.Save();
		return 0;
	}

	public static void setNumTimesSeenVirus(int saveIndex, int numTimesSeenVirus) {
		PlayerPrefs.SetInt(saveIndex+"-numTimesSeenVirus", numTimesSeenVirus);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// The set getters for permanent items, traded items, sequence triggers, completed dungeons,
	/// unlocked files, enemies met, tutorials and passwords all follow this shape. A stored string
	/// is parsed with GlobalFuncs.stringListToSet. When the key is absent, an empty set is
	/// serialized with setToStringList and stored, so later reads take the first branch. Changes
	/// made to the returned set are not stored until it is passed to the matching setter.
	/// </summary>
	public static HashSet<string> getPermanentItems(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-permanentItems")) {
			return GlobalFuncs.stringListToSet(PlayerPrefs.GetString(saveIndex+"-permanentItems"));
		}
		
		HashSet<string> toReturn = new HashSet<string>();
		string stringVersion = GlobalFuncs.setToStringList(toReturn);
		PlayerPrefs.SetString(saveIndex+"-permanentItems", stringVersion);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	/// <summary>
	/// Replaces the whole stored list for the slot; to add one entry, a caller reads the set,
	/// changes it and writes it back.
	/// </summary>
	public static void setPermanentItems(int saveIndex, HashSet<string> setToSave) {
		string stringVersion = GlobalFuncs.setToStringList(setToSave);
		PlayerPrefs.SetString(saveIndex+"-permanentItems", stringVersion);
		PlayerPrefs.Save();
	}
	
	public static HashSet<string> getTradedItems(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-tradedItems")) {
			return GlobalFuncs.stringListToSet(PlayerPrefs.GetString(saveIndex+"-tradedItems"));
		}
		
		HashSet<string> toReturn = new HashSet<string>();
		string stringVersion = GlobalFuncs.setToStringList(toReturn);
		PlayerPrefs.SetString(saveIndex+"-tradedItems", stringVersion);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setTradedItems(int saveIndex, HashSet<string> setToSave) {
		string stringVersion = GlobalFuncs.setToStringList(setToSave);
		PlayerPrefs.SetString(saveIndex+"-tradedItems", stringVersion);
		PlayerPrefs.Save();
	}

	public static HashSet<string> getSequenceTriggers(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-sequenceTriggers")) {
			return GlobalFuncs.stringListToSet(PlayerPrefs.GetString(saveIndex+"-sequenceTriggers"));
		}
		
		HashSet<string> toReturn = new HashSet<string>();
		string stringVersion = GlobalFuncs.setToStringList(toReturn);
		PlayerPrefs.SetString(saveIndex+"-sequenceTriggers", stringVersion);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setSequenceTriggers(int saveIndex, HashSet<string> setToSave) {
		string stringVersion = GlobalFuncs.setToStringList(setToSave);
		PlayerPrefs.SetString(saveIndex+"-sequenceTriggers", stringVersion);
		PlayerPrefs.Save();
	}

	public static HashSet<string> getCompletedDungeons(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-completedDungeons")) {
			return GlobalFuncs.stringListToSet(PlayerPrefs.GetString(saveIndex+"-completedDungeons"));
		}
		
		HashSet<string> toReturn = new HashSet<string>();
		string stringVersion = GlobalFuncs.setToStringList(toReturn);
		PlayerPrefs.SetString(saveIndex+"-completedDungeons", stringVersion);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setCompletedDungeons(int saveIndex, HashSet<string> setToSave) {
		string stringVersion = GlobalFuncs.setToStringList(setToSave);
		PlayerPrefs.SetString(saveIndex+"-completedDungeons", stringVersion);
		PlayerPrefs.Save();
	}
	
	public static HashSet<string> getUnlockedFiles(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-unlockedFiles")) {
			return GlobalFuncs.stringListToSet(PlayerPrefs.GetString(saveIndex+"-unlockedFiles"));
		}
		
		HashSet<string> toReturn = new HashSet<string>();
		string stringVersion = GlobalFuncs.setToStringList(toReturn);
		PlayerPrefs.SetString(saveIndex+"-unlockedFiles", stringVersion);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setUnlockedFiles(int saveIndex, HashSet<string> setToSave) {
		string stringVersion = GlobalFuncs.setToStringList(setToSave);
		PlayerPrefs.SetString(saveIndex+"-unlockedFiles", stringVersion);
		PlayerPrefs.Save();
	}
	
	public static HashSet<string> getEnemiesMet(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-enemiesMet")) {
			return GlobalFuncs.stringListToSet(PlayerPrefs.GetString(saveIndex+"-enemiesMet"));
		}
		
		HashSet<string> toReturn = new HashSet<string>();
		string stringVersion = GlobalFuncs.setToStringList(toReturn);
		PlayerPrefs.SetString(saveIndex+"-enemiesMet", stringVersion);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setEnemiesMet(int saveIndex, HashSet<string> setToSave) {
		string stringVersion = GlobalFuncs.setToStringList(setToSave);
		PlayerPrefs.SetString(saveIndex+"-enemiesMet", stringVersion);
		PlayerPrefs.Save();
	}
	
	public static HashSet<string> getTutorialsSeen(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-tutorialsSeen")) {
			return GlobalFuncs.stringListToSet(PlayerPrefs.GetString(saveIndex+"-tutorialsSeen"));
		}
		
		HashSet<string> toReturn = new HashSet<string>();
		string stringVersion = GlobalFuncs.setToStringList(toReturn);
		PlayerPrefs.SetString(saveIndex+"-tutorialsSeen", stringVersion);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setTutorialsSeen(int saveIndex, HashSet<string> setToSave) {
		string stringVersion = GlobalFuncs.setToStringList(setToSave);
		PlayerPrefs.SetString(saveIndex+"-tutorialsSeen", stringVersion);
		PlayerPrefs.Save();
	}

	public static HashSet<string> getPasswordsSeen(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-passwordsSeen")) {
			return GlobalFuncs.stringListToSet(PlayerPrefs.GetString(saveIndex+"-passwordsSeen"));
		}
		
		HashSet<string> toReturn = new HashSet<string>();
		string stringVersion = GlobalFuncs.setToStringList(toReturn);
		PlayerPrefs.SetString(saveIndex+"-passwordsSeen", stringVersion);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setPasswordsSeen(int saveIndex, HashSet<string> setToSave) {
		string stringVersion = GlobalFuncs.setToStringList(setToSave);
		PlayerPrefs.SetString(saveIndex+"-passwordsSeen", stringVersion);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Inventory and bank fields are stored as strings the caller has already serialized; this
	/// class neither parses nor checks them. When the key is absent, an empty string is stored and
	/// returned.
	/// </summary>
	public static string getInventoryString(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-inventory")) {
			return PlayerPrefs.GetString(saveIndex+"-inventory");
		}
		
		string toReturn = string.Empty;
		PlayerPrefs.SetString(saveIndex+"-inventory", toReturn);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setInventoryString(int saveIndex, string stringList) {
		PlayerPrefs.SetString(saveIndex+"-inventory", stringList);
		PlayerPrefs.Save();
	}
	
	public static string getItemBankString(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-itemBank")) {
			return PlayerPrefs.GetString(saveIndex+"-itemBank");
		}
		
		string toReturn = string.Empty;
		PlayerPrefs.SetString(saveIndex+"-itemBank", toReturn);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setItemBankString(int saveIndex, string stringList) {
		PlayerPrefs.SetString(saveIndex+"-itemBank", stringList);
		PlayerPrefs.Save();
	}
	
	public static string getProgramInventoryString(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-programInventory")) {
			return PlayerPrefs.GetString(saveIndex+"-programInventory");
		}
		
		string toReturn = string.Empty;
		PlayerPrefs.SetString(saveIndex+"-programInventory", toReturn);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setProgramBankString(int saveIndex, string stringList) {
		PlayerPrefs.SetString(saveIndex+"-programBank", stringList);
		PlayerPrefs.Save();
	}
	
	public static string getProgramBankString(int saveIndex) {
		if (PlayerPrefs.HasKey(saveIndex+"-programBank")) {
			return PlayerPrefs.GetString(saveIndex+"-programBank");
		}
		
		string toReturn = string.Empty;
		PlayerPrefs.SetString(saveIndex+"-programBank", toReturn);
		PlayerPrefs.Save();
		return toReturn;
	}
	
	public static void setProgramInventoryString(int saveIndex, string stringList) {
		PlayerPrefs.SetString(saveIndex+"-programInventory", stringList);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// A slot counts as existing once its "-completedDungeons" key is present. getCompletedDungeons
	/// stores an empty set when that key is absent, so merely reading completed dungeons for a
	/// fresh slot makes this return true afterwards.
	/// </summary>
	public static bool doesDataExist(int saveIndex) {
		return PlayerPrefs.HasKey(saveIndex+"-completedDungeons");
	}
	
	//Saving Middle of Dungeon
	public static bool inMiddleOfDungeon() { 
		// Returns false whenever PersistentHubManager.shouldSave is false, even if a snapshot was
		// stored with the flag set to 1.
		return PersistentHubManager.shouldSave && PlayerPrefs.HasKey("inMiddleOfDungeon") && PlayerPrefs.GetInt("inMiddleOfDungeon") != 0; 
	}
	/// <summary>
	/// This getter and the plain getters after it read without HasKey, so a missing key comes back
	/// as the PlayerPrefs default, 0 or an empty string. Callers should confirm inMiddleOfDungeon
	/// first.
	/// </summary>
	public static int saveIndexOfMiddleOfDungeon() { return PlayerPrefs.GetInt("saveIndexOfMiddleOfDungeon"); }
	
	public static int middleOfDungeonSeed() { return PlayerPrefs.GetInt("middleOfDungeonSeed"); }
	public static int middleOfDungeonHealth() { return PlayerPrefs.GetInt("middleOfDungeonHealth"); }
	public static int middleOfDungeonMaxHealth() { return PlayerPrefs.GetInt("middleOfDungeonMaxHealth"); }
	public static int middleOfDungeonMaxEnergy() { return PlayerPrefs.GetInt("middleOfDungeonMaxEnergy"); }
	public static int middleOfDungeonMoney() { return PlayerPrefs.GetInt("middleOfDungeonMoney"); }
	public static string middleOfDungeonInventoryString() { return PlayerPrefs.GetString("middleOfDungeonInventory"); }
	public static string middleOfDungeonItemBankString() { return PlayerPrefs.GetString("middleOfDungeonItemBank"); }
	public static string middleOfDungeonProgramInventoryString() { return PlayerPrefs.GetString("middleOfDungeonProgramInventory"); }
	public static string middleOfDungeonProgramBankString() { return PlayerPrefs.GetString("middleOfDungeonProgramBank"); }
	/// <summary>
	/// Returns the level-name set that saveMiddleOfDungeon joined with commas.
	/// </summary>
	public static string middleOfDungeonLevelNames() { return PlayerPrefs.GetString("middleOfDungeonLevelsName"); }
	public static int middleOfDungeonLevelIndex() { return PlayerPrefs.GetInt("middleOfDungeonLevelIndex"); }
	public static string middleOfDungeonBattleGrid() { return PlayerPrefs.GetString("middleOfDungeonBattleGrid"); }
	public static string middleOfDungeonLevelName() { return PlayerPrefs.GetString("middleOfDungeonLevelName"); }
	/// <summary>
	/// These guarded getters return an empty string, or 0 for the virus count, when the key is
	/// absent, and write nothing back, unlike the per-slot getters.
	/// </summary>
	public static string middleOfDungeonFollowingEnemies() { 
		if (PlayerPrefs.HasKey("middleOfDungeonFollowingEnemies")) {
			return PlayerPrefs.GetString("middleOfDungeonFollowingEnemies"); 
		}
			 
		return string.Empty;
	}
	public static string middleOfDungeonPermanentItems() { 
		if (PlayerPrefs.HasKey("middleOfDungeonPermanentItems")) {
			return PlayerPrefs.GetString("middleOfDungeonPermanentItems"); 
		}
			 
		return string.Empty;
	}
	public static string middleOfDungeonTradedItems() { 
		if (PlayerPrefs.HasKey("middleOfDungeonTradedItems")) {
			return PlayerPrefs.GetString("middleOfDungeonTradedItems"); 
		}
		
		return string.Empty;
	}
	
	public static string middleOfDungeonSequenceTriggers() {
		if (PlayerPrefs.HasKey("middleOfDungeonSequenceTriggers")) {
			return PlayerPrefs.GetString("middleOfDungeonSequenceTriggers"); 
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// An absent key reads as false rather than as the PlayerPrefs default.
	/// </summary>
	public static bool middleOfDungeonRatVirusSpawned() { return PlayerPrefs.HasKey("middleOfDungeonRatVirusSpawned") && PlayerPrefs.GetInt("middleOfDungeonRatVirusSpawned") != 0; }
	public static int middleOfDungeonNumTimesSeenVirus() { 
		if (PlayerPrefs.HasKey("middleOfDungeonNumTimesSeenVirus")) {
			return PlayerPrefs.GetInt("middleOfDungeonNumTimesSeenVirus"); 
		}
			
		return 0;
	}
	
	/// <summary>
	/// Both coordinates must be stored, otherwise Vector2.zero is returned. The values are grid
	/// cells that toGridCoord produced from the player's position at save time, truncated to ints.
	/// </summary>
	public static Vector2 middleOfDungeonPlayerGridPos() {
		if (PlayerPrefs.HasKey("middleOfDungeonPlayerX") && PlayerPrefs.HasKey("middleOfDungeonPlayerY")) {
			return new Vector2(PlayerPrefs.GetInt("middleOfDungeonPlayerX"), PlayerPrefs.GetInt("middleOfDungeonPlayerY"));
		}
		
		return Vector2.zero;
	}
	public static void saveMiddleOfDungeon() { saveMiddleOfDungeon(false); }
	/// <summary>
	/// With justBattleGrid true, only the flag, the battle grid and the current level name are
	/// rewritten. All other snapshot fields keep the values from the last full save, or stay absent
	/// if no full save has happened yet.
	/// </summary>
	public static void saveMiddleOfDungeon(bool justBattleGrid) {
		PlayerPrefs.SetInt("inMiddleOfDungeon", 1);
		if (!justBattleGrid) {
			// Records which slot the run belongs to, so a resumed run writes its progress back to
			// the same slot.
			PlayerPrefs.SetInt("saveIndexOfMiddleOfDungeon", PersistentHubManager.indexToSave);
			PlayerPrefs.SetInt("middleOfDungeonSeed", DungeonGridManager.dungInstance.currentLevelSeed);
			
			
			PlayerPrefs.SetInt("middleOfDungeonHealth", DungeonGridManager.dungInstance.health);
			PlayerPrefs.SetInt("middleOfDungeonMaxHealth", DungeonGridManager.dungInstance.maxHealth);
			PlayerPrefs.SetInt("middleOfDungeonMaxEnergy", DungeonGridManager.dungInstance.maxEnergy);
			PlayerPrefs.SetInt("middleOfDungeonMoney", DungeonGridManager.dungInstance.money);
			PlayerPrefs.SetString("middleOfDungeonInventory", GlobalFuncs.inventoryToStringList(PersistentHubManager.instance.inventory));
			PlayerPrefs.SetString("middleOfDungeonItemBank", GlobalFuncs.itemBankToStringList(PersistentHubManager.instance.itemBank));
			PlayerPrefs.SetString("middleOfDungeonProgramInventory", GlobalFuncs.programInventoryToStringList(PersistentHubManager.instance.programInventory));
			PlayerPrefs.SetString("middleOfDungeonProgramBank", GlobalFuncs.programBankToStringList(PersistentHubManager.instance.programBank));
			// The level names are joined with commas; middleOfDungeonLevelNames returns this
			// joined string unchanged.
			PlayerPrefs.SetString("middleOfDungeonLevelsName", string.Join(",", PersistentHubManager.instance.levelNameSet));
			PlayerPrefs.SetInt("middleOfDungeonLevelIndex", GridManager.levelNum);
			PlayerPrefs.SetString("middleOfDungeonFollowingEnemies", GlobalFuncs.followingEnemiesToStringList(DungeonGridManager.dungInstance.followingEnemies));
			PlayerPrefs.SetString("middleOfDungeonPermanentItems", GlobalFuncs.setToStringList(PersistentHubManager.instance.permanentItemsReceived));
			PlayerPrefs.SetString("middleOfDungeonTradedItems", GlobalFuncs.setToStringList(PersistentHubManager.instance.permanentItemsTraded));
			PlayerPrefs.SetString("middleOfDungeonSequenceTriggers", GlobalFuncs.setToStringList(PersistentHubManager.instance.sequenceTriggersSeen));
			PlayerPrefs.SetInt("middleOfDungeonRatVirusSpawned", DungeonGridManager.dungInstance.spawnedRatVirusThisNetwork ? 1 : 0);
			PlayerPrefs.SetInt("middleOfDungeonNumTimesSeenVirus", PersistentHubManager.instance.numTimesSeenVirus);
			

			Vector2 playerGridPos = DungeonGridManager.dungInstance.toGridCoord(DungeonGridManager.dungInstance.player.x, DungeonGridManager.dungInstance.player.y);
			PlayerPrefs.SetInt("middleOfDungeonPlayerX", (int)playerGridPos.x);
			PlayerPrefs.SetInt("middleOfDungeonPlayerY", (int)playerGridPos.y);
		}
		
		// When a battle grid exists it is serialized; otherwise null is written to the key.
		if (DungeonGridManager.dungInstance.battleGrid != null) {
			PlayerPrefs.SetString("middleOfDungeonBattleGrid", GlobalFuncs.battleGridToStringList(DungeonGridManager.dungInstance.battleGrid));
		} else {
			PlayerPrefs.SetString("middleOfDungeonBattleGrid", null);
		}
		
		
		// Written in both modes, so the level name stays current even after a battle-grid-only
		// save.
		PlayerPrefs.SetString("middleOfDungeonLevelName", PersistentHubManager.instance.levelName);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Resets just the flag and saves. The other snapshot keys remain in storage until the next
	/// full save overwrites them.
	/// </summary>
	public static void clearMiddleOfDungeon() {
		PlayerPrefs.SetInt("inMiddleOfDungeon", 0);
		PlayerPrefs.Save();
	}
}

/*
 * Keeps one save slot's game-wide progress across scenes: string-ID sets (sequence triggers,
 * permanent items received and traded, completed dungeons, unlocked files, enemies met, tutorials
 * seen, passwords) plus the item and program inventories and banks. Awake makes this object the
 * static instance, then loads either the mid-dungeon snapshot (and then loads the DungeonCrawl
 * scene) or the slot chosen by indexToSave. saveGame writes every set and storage to that slot,
 * while saveMiddleOfDungeon writes only the slot-wide sets before asking SaveData to take its
 * snapshot. The class also runs the quit confirm window, which parks the active hub, dungeon or
 * match state machine and later restores it, and it slides the item and program banks in and out,
 * sending a message to a caller-supplied target on close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;

using UnityEngine;


	/// <summary>
	/// Awake assigns _instance unconditionally, so if a second PersistentHubManager wakes, it
	/// replaces the first as instance.
	/// </summary>
	public class PersistentHubManager : MonoBehaviour
	{
		public const bool demoMode = false;
		
		public Material pixelSnapSpriteMaterial;
		
		/// <summary>
		/// Used when returning from a network match - not saved into save file.
		/// </summary>
		protected string _levelName;
		
		/// <summary>
		/// When true, saveToSaveFile returns before writing, so a slot can be loaded but saveGame
		/// never persists it; saveMiddleOfDungeon does not check this flag.
		/// </summary>
		public static bool loadButNotSave = false;
		
		/// <summary>
		/// Slot used by loadFromSaveFile in Awake and by saveGame and saveMiddleOfDungeon;
		/// loadMiddleOfDungeon replaces it with the slot the snapshot was taken from.
		/// </summary>
		public static int indexToSave;
		
		/// <summary>
		/// This is the list of which levels (up to 5) to load in to the dungeon map
		/// </summary>
		protected GameObject[] _levelSet;
		/// <summary>
		/// This is the list of the names of the levels of the dungeon that are currently loaded.
		/// </summary>
		protected string[] _levelNameSet;
		/// <summary>
		/// The sprite that is the naybor to the dunegon level we are about to load
		/// </summary>
		protected Sprite _levelBgSprite;
		
		/// <summary>
		/// The name of the background prefab we going to load in
		/// </summary>
		protected string _levelBgPrefabToLoad;
		
		/// <summary>
		/// An Array of materials between which the level palette can be set.
		/// </summary>
		public Material[] nodePaletteMaterials;
		/// <summary>
		/// An Array of materials between which the dungeon crawl trev bg window palette can be set.
		/// </summary>
		public Material[] windowPaletteMaterials;
		/// <summary>
		/// An Array of materials between which the level palette can be set, for node connect lines only (normal state).
		/// </summary>
		public Material[] nodeNormalLineMaterials;
		/// <summary>
		/// An Array of materials between which the level palette can be set, for node connect lines only (animate state).
		/// </summary>
		public Material[] nodeAnimLineMaterials;
		
		/// <summary>
		/// An Array of materials between which the level palette can be set, for all node screens.
		/// </summary>
		public Material[] nodeScreenMaterials;
		
		protected int _levelPaletteIndex;
		
		protected AudioClip _levelBgMusic;
		public AudioClip clickSound;
        
        public Inventory inventory;
        public ItemBank itemBank;
        public ProgramInventory programInventory;
        public ProgramBank programBank;
		
		protected GameObject _bankCloseTarget;
		protected GameObject _programBankCloseTarget;
		
		protected int _numTimesSeenVirus;
		
		/// <summary>
		/// Names given to enemies not seen before. Stored here so it doesn't get generated more than once
		/// </summary>
		public string[] genericEnemyNames;
		
		/// <summary>
		/// Indexed by security level; the learned set stores these strings, not the indices.
		/// </summary>
		public string[] passwords;
		public string[] fakePasswords1;
		public string[] fakePasswords2;
		
		
		/// <summary>
		/// Backing field for instance, assigned in Awake.
		/// </summary>
		protected static PersistentHubManager _instance;
		
		/// <summary>
		/// Only the field matching whichever manager was active when openQuitConfirm ran holds a
		/// meaningful value; closeQuitConfirmInOneFrame restores from that same field.
		/// </summary>
		protected HubManager.HubState _lastHubState;
		protected GridManager.GameState _lastDungeonState;
		protected MatchManager.GameState _lastMatchState;
		
		protected float _quitWindowCounter;
		public GameObject quitConfirmWindow;
		/// <summary>
		/// Gates both loading in Awake and every save path; when false, Awake loads nothing, so all
		/// progress sets start empty.
		/// </summary>
		public static bool shouldSave = true;
		protected bool _returningFromNetwork = false;
		protected string _returnTitle;
		protected string _returnText;
		/// <summary>
		/// True while the quit window is open; it blocks openQuitConfirm and both bank close
		/// buttons until closeQuitConfirmInOneFrame clears it.
		/// </summary>
		protected bool _gameLocked = false;
		
		public const float quitWindowTime = 50.0f;
		
		/// <summary>
		/// Starts true; loadMiddleOfDungeon sets it false when resuming a saved level.
		/// </summary>
		protected bool _levelProcBg = true;
		
		/// <summary>
		/// Filled only by loadMiddleOfDungeon, with inactive enemy instances parented to this
		/// object.
		/// </summary>
		protected HashSet<GridPiece> _levelFollowingEnemies = new HashSet<GridPiece>();
		
		/// <summary>
		/// Set by either yes button and cleared nowhere in this class, so once a quit or shutdown
		/// starts, all three quit buttons are ignored.
		/// </summary>
		protected bool _quitting = false;
		
		
		/// <summary>
		/// Properties and functions for the hub/dungeon
		/// </summary>
		public GameObject[] levelSet{
			get{ return _levelSet;}
			set{ _levelSet = value;}
		}
		public string[] levelNameSet{
			get{return _levelNameSet;}
			set{_levelNameSet = value;}
		}
		
		public Sprite levelBgSprite{
			get{return _levelBgSprite;}
			set{_levelBgSprite = value;}
		}
		
		public string levelBgPrefabToLoad{
			get{return _levelBgPrefabToLoad;}
			set{_levelBgPrefabToLoad = value;}
		}
		
		public int levelPaletteIndex{
			get{return _levelPaletteIndex;}
			set{_levelPaletteIndex = value;}
		}
		
		public AudioClip levelBgMusic{
			get{return _levelBgMusic;}
			set{_levelBgMusic = value;}
		}
		
		public bool levelProcBg{
			get{return _levelProcBg;}
			set{_levelProcBg = value;}
		}
		public HashSet<GridPiece> levelFollowingEnemies{
			get{return _levelFollowingEnemies;}
		}
		
		public int numTimesSeenVirus{
			get{return _numTimesSeenVirus;}
			set{_numTimesSeenVirus = value;}
		}
		
		
		/// <summary>
		/// Named one-off flags; the bool properties below (retreat, scan puzzle, virus, bezel) are
		/// views over this set.
		/// </summary>
		protected HashSet<string> _sequenceTriggersSeen = new HashSet<string>();
		public HashSet<string> sequenceTriggersSeen{
			get{return _sequenceTriggersSeen;}
		}
		
		/// <summary>
		/// Adding a trigger that is already present leaves the set unchanged.
		/// </summary>
		public void seenSequenceTrigger(string sequenceTrigger){
			if(!_sequenceTriggersSeen.Contains(sequenceTrigger)){
				_sequenceTriggersSeen.Add(sequenceTrigger);
			}
		}
		public bool hasSeenSequenceTrigger(string sequenceTrigger){
			return _sequenceTriggersSeen.Contains(sequenceTrigger);
		}
		
		
		
		
		/// <summary>
		/// On load, every ID in this set that is not also in the traded set is granted again if no
		/// storage holds it.
		/// </summary>
		protected HashSet<string> _permanentItemsReceived = new HashSet<string>();
		public HashSet<string> permanentItemsReceived{
			get{return _permanentItemsReceived;}
		}
		public void receivedPermanentItem(string itemID){
			if(!_permanentItemsReceived.Contains(itemID)){
				_permanentItemsReceived.Add(itemID);
			}
		}
		public bool isPermanentItemReceived(string itemID){
			return _permanentItemsReceived.Contains(itemID);
		}
		
		
		/// <summary>
		/// IDs here are skipped by the regrant loops in both load methods.
		/// </summary>
		protected HashSet<string> _permanentItemsTraded = new HashSet<string>();
		public HashSet<string> permanentItemsTraded{
			get{return _permanentItemsTraded;}
		}
		public void tradedPermanentItem(string itemID){
			if(!_permanentItemsTraded.Contains(itemID)){
				_permanentItemsTraded.Add(itemID);
			}
		}
		public bool isPermanentItemTraded(string itemID){
			return _permanentItemsTraded.Contains(itemID);
		}
		
		protected HashSet<string> _completedDungeons = new HashSet<string>();
		/// <summary>
		/// Records the current levelName, so levelName must be set to the dungeon just finished
		/// before this is called.
		/// </summary>
		public void dungeonCompleted(){
			if(!_completedDungeons.Contains(_levelName)){
				_completedDungeons.Add(_levelName);
			}
		}
		public bool isDungeonCompleted(string levelName){
			return _completedDungeons.Contains(levelName);
		}
		
		protected HashSet<string> _unlockedFiles = new HashSet<string>();
		/// <summary>
		/// Saves at once, via saveGame and therefore subject to shouldSave and loadButNotSave, but
		/// only when the file is new; fileUnlockedDontSave adds without saving.
		/// </summary>
		public void fileUnlocked(string filename){
			if(!_unlockedFiles.Contains(filename)){
				_unlockedFiles.Add(filename);
				saveGame();
			}
		}
		public void fileUnlockedDontSave(string filename){
			if(!_unlockedFiles.Contains(filename)){
				_unlockedFiles.Add(filename);
			}
		}
		public bool isFileUnlocked(string filename){
			return _unlockedFiles.Contains(filename);
		}
		
		protected HashSet<string> _enemiesMet = new HashSet<string>();
		public void enemyMet(string enemyID){
			// HashSet.Add ignores an ID that is already present.
			_enemiesMet.Add(enemyID);
		}
		public bool haveMetEnemy(string enemyID){
			return _enemiesMet.Contains(enemyID);
		}
		
		
		protected HashSet<string> _tutorialsSeen = new HashSet<string>();
		public void tutotrialSeen(string tutorial){
			if(!_tutorialsSeen.Contains(tutorial)){
				_tutorialsSeen.Add(tutorial);
			}
		}
		public bool haveSeenTutorial(string tutorial){
			return _tutorialsSeen.Contains(tutorial);
		}
		
		
		/// <summary>
		/// The setters only ever add a trigger; assigning false does nothing, so these flags cannot
		/// be cleared through these properties.
		/// </summary>
		public bool hasUnlockedRetreat{
			get{
				return hasSeenSequenceTrigger("unlockedRetreat");
			}
			set{
				if(value)
					seenSequenceTrigger("unlockedRetreat");
			}
		}
		public bool scanPuzzleSolved{
			get{
				return hasSeenSequenceTrigger("scanPuzzleSolved");
			}
			set{
				if(value)
					seenSequenceTrigger("scanPuzzleSolved");
			}
		}
		
		public bool hasVirus{
			get{
				return hasSeenSequenceTrigger("hasVirus");
			}
			set{
				if(value)
					seenSequenceTrigger("hasVirus");
				
			}
		}
		
		public bool defeatedVirus{
			get{
				return hasSeenSequenceTrigger("defeatedVirus");
			}
			set{
				if(value)
					seenSequenceTrigger("defeatedVirus");	
			}
		}
		
		public bool hasCrackedBezel{
			get{
				return hasSeenSequenceTrigger("crackedBezel");
			}
			set{
				if(value)
					seenSequenceTrigger("crackedBezel");
			}
		}
		/// <summary>
		/// True only between hasVirus being set and defeatedVirus being set: with hasVirus set and
		/// defeatedVirus unset it returns true, and with both set it returns false.
		/// </summary>
		public bool virusIsActive{
			get{
				return hasVirus && !defeatedVirus;
			}
		}
		
		
		/// <summary>
		/// Passwords!
		/// </summary>
		protected HashSet<string> _passwordsWeHave = new HashSet<string>();
		/// <summary>
		/// Stores the password string found at passwords[securityLevel]; an index outside the array
		/// throws, and two levels that share a string count as learned together.
		/// </summary>
		public void passwordLearned(int securityLevel){
			if(!_passwordsWeHave.Contains(passwords[securityLevel])){
				_passwordsWeHave.Add(passwords[securityLevel]);
			}
		}
		public bool isPasswordLearned(int securityLevel){
			return _passwordsWeHave.Contains(passwords[securityLevel]);
		}
		
		public string realPassword(int securityLevel){
			return passwords[securityLevel];
		}
		
		/// <summary>
		/// Joins one random entry from each list with no separator, so picking "ab" and "cd" gives
		/// "abcd".
		/// </summary>
		public string fakePassword(){
			return string.Format("{0}{1}", GlobalFuncs.getRandom<string>(fakePasswords1), GlobalFuncs.getRandom<string>(fakePasswords2));
		}
		
		
		public string levelName{
			get{return _levelName;}
			set{_levelName = value;}
		}
		
		public bool returningFromNetwork{
			get{return _returningFromNetwork;}
			set{_returningFromNetwork = value;}
		}
		public string returnTitle{
			get{return _returnTitle;}
			set{_returnTitle = value;}
		}
		
		public string returnText{
			get{return _returnText;}
			set{_returnText = value;}
		}
		
		public static PersistentHubManager instance{
			get{return _instance;}
		}
		
		// Use this for initialization
		void Awake ()
		{
			// Set before any loading.
			_instance = this;
			
			InitFuncs.onInit();
			
			
			// A pending mid-dungeon snapshot takes priority over a normal slot load; with
			// shouldSave false, neither load runs.
			if(shouldSave && SaveData.inMiddleOfDungeon())
			{
				loadMiddleOfDungeon();
			}
			else if(shouldSave)
			{
				loadFromSaveFile(indexToSave);
			}
			
			
			// Disables every collider under programBank, inactive children included, after two
			// end-of-frame waits; the bank activate methods turn them back on.
			StartCoroutine(deactivateProgBankColliders());
			
			// Both lookup components are read by loadMiddleOfDungeon, so these destroys must come
			// after the load calls.
			Destroy(GetComponent<LevelLookup>());
			Destroy(GetComponent<FollowingEnemyLookup>());
		}
		
		protected IEnumerator deactivateProgBankColliders(){
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			foreach(Collider collider in programBank.GetComponentsInChildren<Collider>(true)){
				collider.enabled = false;
			}
		}
		
		
		
		
		protected void loadMiddleOfDungeon(){
			
			// Taking the snapshot's slot means later saveGame and saveMiddleOfDungeon calls write
			// to the same slot the run started from.
			indexToSave = SaveData.saveIndexOfMiddleOfDungeon();
			
			int saveIndex = indexToSave;
			
			// These sets come from the slot itself, matching what saveMiddleOfDungeon writes
			// there; the virus count, items, triggers and storages come from the snapshot below.
			_completedDungeons = SaveData.getCompletedDungeons(saveIndex);
			
			_unlockedFiles = SaveData.getUnlockedFiles(saveIndex);
			
			_enemiesMet = SaveData.getEnemiesMet(saveIndex);
			
			_tutorialsSeen = SaveData.getTutorialsSeen(saveIndex);
			
			_passwordsWeHave = SaveData.getPasswordsSeen(saveIndex);
			
			
			
			_numTimesSeenVirus = SaveData.middleOfDungeonNumTimesSeenVirus();
			
			
			_permanentItemsReceived = GlobalFuncs.stringListToSet(SaveData.middleOfDungeonPermanentItems());
			_permanentItemsTraded = GlobalFuncs.stringListToSet(SaveData.middleOfDungeonTradedItems());
			_sequenceTriggersSeen = GlobalFuncs.stringListToSet(SaveData.middleOfDungeonSequenceTriggers());
			
			loadInventoryFromString(SaveData.middleOfDungeonInventoryString());
			loadItemBankFromString(SaveData.middleOfDungeonItemBankString());
			loadProgramInventoryFromString(SaveData.middleOfDungeonProgramInventoryString());
			loadProgramBankFromString(SaveData.middleOfDungeonProgramBankString());
			
			// The snapshot's level names are comma-separated; levelNum selects the current one
			// among them.
			levelNameSet = SaveData.middleOfDungeonLevelNames().Split(',');
			GridManager.levelNum = SaveData.middleOfDungeonLevelIndex();
			
			string followingEnemiesString = SaveData.middleOfDungeonFollowingEnemies();
			// An empty string means no following enemies; splitting it would yield one empty name
			// to look up.
			if(followingEnemiesString != string.Empty){
				string[] followingEnemyNames = followingEnemiesString.Split(',');
				foreach(string name in followingEnemyNames){
					// Each name is resolved to a prefab through FollowingEnemyLookup, instantiated
					// inactive, and parented here until the dungeon uses it.
					GameObject prefab = GetComponent<FollowingEnemyLookup>().getFollowingEnemy(name);
					GameObject enemy = Instantiate(prefab) as GameObject;
					enemy.gameObject.SetActive(false);
					enemy.transform.parent = transform;
					_levelFollowingEnemies.Add(enemy.GetComponent<GridPiece>());
				}
			}
			
			// A resumed level has levelSet null and levelProcBg false; its background sprite,
			// music, palette and background prefab are looked up by the saved level name.
			_levelProcBg = false;
			
			_levelName = SaveData.middleOfDungeonLevelName();
			
			_levelSet = null;
			
			LevelLookup levelLookup = GetComponent<LevelLookup>();
			_levelBgSprite = levelLookup.getBgSprite(_levelName);
			_levelBgMusic = levelLookup.getBgMusic(_levelName);
			_levelPaletteIndex = levelLookup.getPaletteIndex(_levelName);
			
			
			_levelBgPrefabToLoad = levelLookup.getBgPrefabToLoad(_levelName);
			
			// Glitch audio is started only when a HubLoader instance exists.
			if(HubLoader.instance != null)
			{
				Camera.main.GetComponent<GlitchCameraEffect>().startGlitchAudio();
			}
			
			
			// Regrants permanent items that are missing from all storages. With received {a,b},
			// traded {b}, and no storage holding a, one copy of a is created and added to
			// inventory.
			foreach(string itemID in _permanentItemsReceived){
				if(_permanentItemsTraded.Contains(itemID)){
					continue;
				}
				bool isProgram = ItemDatabase.getAttribute(itemID, "Type") == "program";
				// Program items other than retreatprogram that neither program storage holds are
				// only instantiated here.
				if(isProgram){
					if(	itemID != "retreatprogram" && 
						!programInventory.hasPermanentItem(itemID) && 
						!programBank.hasPermanentItem(itemID))
					{
						GameObject itemToGive = Instantiate(ItemDatabase.getItem(itemID)) as GameObject;
					}
				}else{
					if(!inventory.hasPermanentItem(itemID) && 
						!itemBank.hasPermanentItem(itemID))
					{
						GameObject itemToGive = Instantiate(ItemDatabase.getItem(itemID)) as GameObject;
						InventoryItem invItem = itemToGive.GetComponent<InventoryItem>();
						inventory.addItem(invItem);
					}
				}
			}
			
			// Runs after all state has been restored.
			Application.LoadLevel("DungeonCrawl");
		}
		
		
		/// <summary>
		/// Restores everything from the slot; storages are loaded before the regrant loop so that
		/// its hasPermanentItem checks see what the slot already holds.
		/// </summary>
		protected void loadFromSaveFile(int saveIndex){
			_numTimesSeenVirus = SaveData.getNumTimesSeenVirus(saveIndex);
			_permanentItemsReceived = SaveData.getPermanentItems(saveIndex);
			_permanentItemsTraded = SaveData.getTradedItems(saveIndex);
			_completedDungeons = SaveData.getCompletedDungeons(saveIndex);
			_unlockedFiles = SaveData.getUnlockedFiles(saveIndex);
			_enemiesMet = SaveData.getEnemiesMet(saveIndex);
			_tutorialsSeen = SaveData.getTutorialsSeen(saveIndex);
			_passwordsWeHave = SaveData.getPasswordsSeen(saveIndex);
			_sequenceTriggersSeen = SaveData.getSequenceTriggers(saveIndex);
			
			loadInventoryFromString(SaveData.getInventoryString(saveIndex));
			loadItemBankFromString(SaveData.getItemBankString(saveIndex));
			loadProgramInventoryFromString(SaveData.getProgramInventoryString(saveIndex));
			loadProgramBankFromString(SaveData.getProgramBankString(saveIndex));
			
			foreach(string itemID in _permanentItemsReceived){
				if(_permanentItemsTraded.Contains(itemID)){
					continue;
				}
				bool isProgram = ItemDatabase.getAttribute(itemID, "Type") == "program";
				if(isProgram){
					if(	itemID != "retreatprogram" && 
						!programInventory.hasPermanentItem(itemID) && 
						!programBank.hasPermanentItem(itemID))
					{
						GameObject itemToGive = Instantiate(ItemDatabase.getItem(itemID)) as GameObject;
					}
				}else{
					if(!inventory.hasPermanentItem(itemID) && 
						!itemBank.hasPermanentItem(itemID))
					{
						GameObject itemToGive = Instantiate(ItemDatabase.getItem(itemID)) as GameObject;
						InventoryItem invItem = itemToGive.GetComponent<InventoryItem>();
						inventory.addItem(invItem);
					}
				}
			}
		}
		
		
		/// <summary>
		/// Writes every set, then each storage serialized to a string list through GlobalFuncs.
		/// </summary>
		protected void saveToSaveFile(int saveIndex){
			if(loadButNotSave){
				return;
			}
			
			SaveData.setNumTimesSeenVirus(saveIndex, _numTimesSeenVirus);
			SaveData.setPermanentItems(saveIndex, _permanentItemsReceived);
			SaveData.setTradedItems(saveIndex, _permanentItemsTraded);
			
			SaveData.setCompletedDungeons(saveIndex, _completedDungeons);
			
			SaveData.setUnlockedFiles(saveIndex, _unlockedFiles);
			
			SaveData.setEnemiesMet(saveIndex, _enemiesMet);
			
			SaveData.setTutorialsSeen(saveIndex, _tutorialsSeen);
			
			SaveData.setPasswordsSeen(saveIndex, _passwordsWeHave);
			
			SaveData.setSequenceTriggers(saveIndex, _sequenceTriggersSeen);
			
			SaveData.setInventoryString(saveIndex, GlobalFuncs.inventoryToStringList(inventory));
			SaveData.setItemBankString(saveIndex, GlobalFuncs.itemBankToStringList(itemBank));
			SaveData.setProgramInventoryString(saveIndex, GlobalFuncs.programInventoryToStringList(programInventory));
			SaveData.setProgramBankString(saveIndex, GlobalFuncs.programBankToStringList(programBank));
		}
		
		/// <summary>
		/// Only the slot-wide sets are written here. Storages, items and triggers stay in the
		/// dungeon snapshot until saveGame writes the slot. A run of prefab zones (no level names)
		/// can't be named in the snapshot, so it isn't taken.
		/// </summary>
		public void saveMiddleOfDungeon(){
			// Also writes to indexToSave, and does not consult loadButNotSave.
			if(!shouldSave || _levelNameSet == null){
				return;
			}
			SaveData.setCompletedDungeons(indexToSave, _completedDungeons);
			
			SaveData.setUnlockedFiles(indexToSave, _unlockedFiles);
			
			SaveData.setTutorialsSeen(indexToSave, _tutorialsSeen);
			
			SaveData.setPasswordsSeen(indexToSave, _passwordsWeHave);
			
			
			SaveData.saveMiddleOfDungeon();
		}
		
		/// <summary>
		/// Writes nothing when shouldSave is false, and saveToSaveFile also stops when
		/// loadButNotSave is true.
		/// </summary>
		public void saveGame(){
			if(shouldSave){
				saveToSaveFile(indexToSave);
			}
		}
		
		
		/// <summary>
		/// Reads a comma list whose entries are "id" or "id-quantity", so "potion-3,key" gives
		/// potion with quantity 3 and key with 1. The split is at the first '-', so IDs can't
		/// contain one, and a non-numeric quantity makes int.Parse throw. An empty string adds
		/// nothing.
		/// </summary>
		protected void loadInventoryFromString(string itemList){
			if(itemList == string.Empty){
				return;
			}
			string[] itemList1 = itemList.Split(',');
			foreach(string itemString in itemList1){
				int quantity = 1;
				string itemID = itemString;
				
				int idx = itemString.IndexOf('-');
				if(idx != -1){
					quantity = int.Parse(itemString.Substring(idx+1));
					itemID = itemString.Substring(0, idx);
				}
				GameObject itemToGive = Instantiate(ItemDatabase.getItem(itemID)) as GameObject;
				InventoryItem invItem = itemToGive.GetComponent<InventoryItem>();
				invItem.quantity = quantity;
				inventory.addItem(invItem);
			}
		}
		
		/// <summary>
		/// Same format and parsing as loadInventoryFromString, but items go to the item bank.
		/// </summary>
		protected void loadItemBankFromString(string itemList){
			if(itemList == string.Empty){
				return;
			}
			string[] itemList1 = itemList.Split(',');
			foreach(string itemString in itemList1){
				int quantity = 1;
				string itemID = itemString;
				
				int idx = itemString.IndexOf('-');
				if(idx != -1){
					quantity = int.Parse(itemString.Substring(idx+1));
					itemID = itemString.Substring(0, idx);
				}
				GameObject itemToGive = Instantiate(ItemDatabase.getItem(itemID)) as GameObject;
				InventoryItem invItem = itemToGive.GetComponent<InventoryItem>();
				invItem.quantity = quantity;
				itemBank.addItem(invItem);
			}
		}
		
		/// <summary>
		/// Entries are bare program IDs with no quantity.
		/// </summary>
		protected void loadProgramInventoryFromString(string programList){
			if(programList == string.Empty){
				return;
			}
			string[] programList1 = programList.Split(',');
			foreach(string programString in programList1){
				GameObject itemToGive = Instantiate(ItemDatabase.getItem(programString)) as GameObject;
				programInventory.addItem(itemToGive);
			}
		}
		
		/// <summary>
		/// Clears addToProgramInventory on each program before handing it to the bank, a step the
		/// program inventory loader does not take.
		/// </summary>
		protected void loadProgramBankFromString(string programList){
			if(programList == string.Empty){
				return;
			}
			string[] programList1 = programList.Split(',');
			foreach(string programString in programList1){
				GameObject itemToGive = Instantiate(ItemDatabase.getItem(programString)) as GameObject;
				itemToGive.GetComponent<Program>().addToProgramInventory = false;
				programBank.addItem(itemToGive);
			}
		}
		
		
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}
		
		
		
		public bool gameLocked{
			get{ return _gameLocked;}
			set{ _gameLocked = value;}
		}
		
		/// <summary>
		/// Opens the QuitConfirmWindow
		/// </summary>
		public void maybeOpenQuitConfirm(){
			if(canOpenQuitConfirm()){
				openQuitConfirm();
			}
		}
		/// <summary>
		/// Checks in order: hub, then dungeon without a match, then match, and returns false if
		/// none exists. The hub allows only Normal or Text states; the dungeon refuses during
		/// transition and, while running, allows only when it is the player's turn and the player
		/// is ready; the match refuses during transition and, while running, follows playerCanMove.
		/// Every other state allows it.
		/// </summary>
		public bool canOpenQuitConfirm(){
			if(HubManager.instance != null){
				return HubManager.instance.currentState == HubManager.HubState.Normal
					|| HubManager.instance.currentState == HubManager.HubState.Text;
			}
			else if(DungeonGridManager.dungInstance != null && MatchManager.instance == null){
				GridManager.GameState gameState = GridManager.instance.currentState;
				
				if(gameState == GridManager.GameState.TRANSITION_STATE){
					return false;
				}
				
				if(gameState == GridManager.GameState.RUN_STATE){
					return GridManager.instance.player.isOurTurn && GridManager.instance.player.isTurnReady();
				}
				
				return true;
			}
			else if(MatchManager.instance != null){
				MatchManager.GameState gameState = MatchManager.instance.currentState;
				
				if(gameState == MatchManager.GameState.TRANSITION_STATE){
					return false;
				}
				
				if(gameState == MatchManager.GameState.RUN_STATE){
					return MatchManager.instance.playerCanMove;
				}
				
				return true;
			}
			return false;
		}
		
		
		
		
		/// <summary>
		/// The lock check stops a second call from overwriting the saved state with the TEXT or
		/// Transition state that this method itself sets.
		/// </summary>
		public void openQuitConfirm(){
			if(_gameLocked){
				return;
			}
			if(HubManager.instance != null){
				_lastHubState = HubManager.instance.currentState;
				HubManager.instance.currentState = HubManager.HubState.Transition;
			}
			else if(DungeonGridManager.dungInstance != null && MatchManager.instance == null){
				_lastDungeonState = DungeonGridManager.dungInstance.currentState;
				GridManager.instance.currentState = GridManager.GameState.TEXT_STATE;
			}
			else if(MatchManager.instance != null){
				_lastMatchState = MatchManager.instance.currentState;
				MatchManager.instance.currentState = MatchManager.GameState.TEXT_STATE;
			}
			
			quitConfirmWindow.SetActive(true);
			_gameLocked = true;
		}
		
		/// <summary>
		/// Saves, then starts a 1-second shutdown effect that calls waitToFinishReset on this
		/// object, which calls finishReset 0.8 s later.
		/// </summary>
		public void quitYesPressed(){
			if(_quitting){
				return;
			}
			_quitting = true;
			saveGame();
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			Camera.main.GetComponent<ShutdownCameraEffect>().startShutdown(1.0f, gameObject, "waitToFinishReset");
		}
		
		/// <summary>
		/// Same as quitYesPressed, except that the effect's callback leads to finishShutdown, which
		/// quits the application.
		/// </summary>
		public void shutdownYesPressed(){
			if(_quitting){
				return;
			}
			_quitting = true;
			saveGame();
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			Camera.main.GetComponent<ShutdownCameraEffect>().startShutdown(1.0f, gameObject, "waitToFinishShutdown");
		}
		
		/// <summary>
		/// Hides the window at once; the previous state and the unlock are restored only after the
		/// end of the frame.
		/// </summary>
		public void quitNoPressed(){
			if(_quitting){
				return;
			}
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			quitConfirmWindow.SetActive(false);
			StartCoroutine(closeQuitConfirmInOneFrame());
		}
		
		/// <summary>
		/// Restores into whichever manager exists now, using the same priority order as
		/// openQuitConfirm.
		/// </summary>
		protected IEnumerator closeQuitConfirmInOneFrame(){
			yield return new WaitForEndOfFrame();
			if(HubManager.instance != null){
				HubManager.instance.currentState = _lastHubState;
			}
			else if(DungeonGridManager.dungInstance != null && MatchManager.instance == null){
				DungeonGridManager.dungInstance.currentState = _lastDungeonState;
			}
			else if(MatchManager.instance != null){
				MatchManager.instance.currentState = _lastMatchState;
			}
			_gameLocked = false;
		}
		
		public void waitToFinishShutdown(){
			Invoke("finishShutdown", 0.8f);
		}
		
		public void finishShutdown(){
			Application.Quit();
		}
		
		public void waitToFinishReset(){
			Invoke("finishReset", 0.8f);
		}
		
		/// <summary>
		/// Switches every manager that exists into its transition state, then parents this object
		/// to the last one found, checked in the order hub, dungeon, match; with none found, the
		/// parent becomes null. An existing dungeon is first moved under DungeonLoader, or under
		/// this object if there is no loader. Then the Login scene is loaded.
		/// </summary>
		public void finishReset(){
			
			Transform correctParent = null;
			
			if(HubManager.instance != null){
				Debug.Log("HUB");
				HubManager.instance.currentState = HubManager.HubState.Transition;
				correctParent = HubManager.instance.transform;
			}
			if(DungeonGridManager.dungInstance != null){
				Debug.Log("DUNGEON");
				if(DungeonLoader.existingDungeon != null){
					if(DungeonLoader.instance != null){
						DungeonLoader.existingDungeon.transform.parent = DungeonLoader.instance.transform;
					}else{
						DungeonLoader.existingDungeon.transform.parent = transform;
					}
				}
				DungeonGridManager.dungInstance.currentState = GridManager.GameState.TRANSITION_STATE;
				correctParent = DungeonGridManager.dungInstance.transform;
			}
			if(MatchManager.instance != null){
				Debug.Log("HACK3");
				MatchManager.instance.currentState = MatchManager.GameState.TRANSITION_STATE;
				correctParent = MatchManager.instance.transform;
			}
			transform.parent = correctParent;
			Application.LoadLevel("Login");
		}
		
		
		/// <summary>
		/// Slides the bank to y 5 and the inventory to y -52 + 40.625 = -11.375 over 0.5 s;
		/// bankCloseButtonPressed moves them back to -43 and -59.375.
		/// </summary>
		public void activateBank(GameObject bankCloseTarget){
			
			_bankCloseTarget = bankCloseTarget;
			
			iTween.MoveTo(itemBank.gameObject, iTween.Hash("y", 5, "time", 0.5f));
			iTween.MoveTo(inventory.gameObject, iTween.Hash("y", -52.0f + 40.625f, "time", 0.5f));
			
			itemBank.bankActive = true;
		}
		
		
		/// <summary>
		/// Slides the program bank to x -24.25 (closing returns it to -48) and re-enables the
		/// colliders turned off at startup.
		/// </summary>
		public void activateProgramBank(GameObject bankCloseTarget){
			
			_programBankCloseTarget = bankCloseTarget;
			
			iTween.MoveTo(programBank.gameObject, iTween.Hash("x", -24.25f, "time", 0.5f));
			programInventory.gameObject.SetActive(true);
			
			foreach(Collider collider in programBank.GetComponentsInChildren<Collider>(true)){
				collider.enabled = true;
			}
			
			programBank.bankActive = true;
		}
		
		/// <summary>
		/// Same as activateProgramBank, but also dims HexList text to 0.3 alpha when a HexList
		/// exists.
		/// </summary>
		public void activateProgramBankFromHub(GameObject bankCloseTarget){
			
			_programBankCloseTarget = bankCloseTarget;
			
			iTween.MoveTo(programBank.gameObject, iTween.Hash("x", -24.25f, "time", 0.5f));
			
			foreach(Collider collider in programBank.GetComponentsInChildren<Collider>(true)){
				collider.enabled = true;
			}
			
			if(HexList.instance != null){
				HexList.instance.setTextAlpha(0.3f);
			}
			
			programInventory.gameObject.SetActive(true);
			programBank.bankActive = true;
		}
		
		/// <summary>
		/// Ignored while the bank is inactive or the quit window holds the lock; the colliders are
		/// disabled before the close target is told, so no bank click can land during the
		/// slide-out.
		/// </summary>
		public void progBankCloseButtonPressed(){
			if(!programBank.bankActive || _gameLocked){
				return;
			}
			
			foreach(Collider collider in programBank.GetComponentsInChildren<Collider>(true)){
				collider.enabled = false;
			}
			
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			
			_programBankCloseTarget.SendMessage("onProgramBankClosed");
			
			programBank.bankActive = false;
			iTween.MoveTo(programBank.gameObject, iTween.Hash("x", -48, "time", 0.5f));
		}
		
		/// <summary>
		/// Ignored while the bank is inactive or the game is locked; the target passed to
		/// activateBank receives onBankClosed before the slide-out starts.
		/// </summary>
		public void bankCloseButtonPressed(){
			if(!itemBank.bankActive || _gameLocked){
				return;
			}
			
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			
			_bankCloseTarget.SendMessage("onBankClosed");
			
			itemBank.bankActive = false;
			
			iTween.MoveTo(itemBank.gameObject, iTween.Hash("y", -43, "time", 0.5f));
			iTween.MoveTo(inventory.gameObject, iTween.Hash("y", -59.375f, "time", 0.5f));
		}
	}

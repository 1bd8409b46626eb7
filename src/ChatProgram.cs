/*
 * Picks which chat sequence to open when the player activates this program, from the current
 * network name and dungeon level, and hands it to the dungeon chat window. Start registers the
 * program with GridManager. When the program is flagged for the inventory and has no slot, Start
 * also adds it to the dungeon's program inventory, or to the hub's outside a dungeon.
 * programPressed checks the turn and money guards and sets the static
 * DungeonEnemy.currentEnemyName to catName. It then walks a chain of network and level
 * comparisons, starting from defaultFile, and opens the chosen file. No money is deducted; cost
 * only gates the press.
 */
using UnityEngine;

public class ChatProgram : Program
{
	// values that may be changed from subclasses
	protected Player _player;		// cached local player reference
	public string catName = "@chewy";
	/// <summary>
	/// Sequence opened when no rule below replaces it, including unmatched levels inside a network
	/// that is matched.
	/// </summary>
	public string defaultFile = "ChatProgram/nohelpneeded";
		
	// called on level init when the dungeon grid manager is first created
	public override void Start() {
		// The null check lets Start run in scenes without a GridManager; registration is simply
		// skipped there.
		if( GridManager.instance != null ) {
			GridManager.instance.addProgram( this );
		}
		
		// check to see if this icon is currently equipped
		if( addToProgramInventory && _ourSlot == null ) {
			// Inside a dungeon the dungeon inventory receives the item; otherwise the hub
			// inventory does.
			if( DungeonGridManager.dungInstance != null ) {
				DungeonGridManager.dungInstance.programInventory.addItem( gameObject );
			} else {
				PersistentHubManager.instance.programInventory.addItem( gameObject );
			}
		}
	}
		
	// program functionality here
	public override void programPressed()
	{
		_player = GridManager.instance.player;
		
		// Any one of these ends the press silently: too little money, locked input, a non-run game
		// state, or a turn that is not the player's or not ready. Money is compared here but never
		// taken.
		if( GridManager.instance.money < cost || _player.inputLocked || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !_player.isOurTurn || !_player.isTurnReady()) {
			return;
		}
		
		GridManager.instance.playClickSound();
		selectedProgram = null;
		
		// Unlike Start, this path reads DungeonGridManager.dungInstance without a null check, so a
		// press expects to happen inside a dungeon.
		Debug.Log(string.Format("Current Network: {0}, Current Level Name: {1}", PersistentHubManager.instance.levelName, DungeonGridManager.dungInstance.currentLevelName));
		
		// Update the current enemy type
		DungeonEnemy.currentEnemyName = catName;
		
		// Get the current network and dungeon
		string netName = PersistentHubManager.instance.levelName;
		string dungeonName = DungeonGridManager.dungInstance.currentLevelName;
				
		string sequenceName = defaultFile;
				
		// These two networks skip the chat window entirely and run the dungeon's glitch sequence,
		// returning before activateFile.
		if(netName == "Glitchnet" || netName == "Witchnet") {
			DungeonGridManager.dungInstance.glitchSequence();
			return;
		 }
		else if(netName == "FlowerNet" || netName == "Tutorial"){
			sequenceName = "ChatProgram/tutorial";
		}
		else if(netName == "ApeNet") {
			// ApeNet levels swap in their sequence only while the level exit is inactive; once the
			// exit is showing, defaultFile is kept.
			if(dungeonName == "Levels/Apenet/apenet_blood_hallway") {
				if(!DungeonGridManager.dungInstance.exit.gameObject.activeInHierarchy) {
					sequenceName = "ChatProgram/apenetbattle";
				}
			}
			else if(dungeonName == "Levels/Apenet/apenet_first_mimic" || dungeonName == "Levels/Apenet/apenet_second_mimic" || dungeonName == "Levels/Apenet/apenet_third_mimic") {
				if(!DungeonGridManager.dungInstance.exit.gameObject.activeInHierarchy) {
					sequenceName = "ChatProgram/apenetape";
				}
			}
			else if(dungeonName == "Levels/Apenet/ape_boss_level")
			{
				if(!DungeonGridManager.dungInstance.exit.gameObject.activeInHierarchy)
				{
					sequenceName = "ChatProgram/apenetboss";
				}
			}
		}
		else if(netName == "EggNet") {
			// The first three EggNet rules apply whatever the exit state; only the boss level
			// checks the exit.
			if(dungeonName == "Levels/Eggnet/eggnet_eggexit_one" || dungeonName == "Levels/Eggnet/eggnet_eggexit_two") {
				sequenceName = "ChatProgram/eggneteggexit";
			}
			else if(dungeonName == "Levels/Eggnet/eggnet_shuffle_one" || dungeonName == "Levels/Eggnet/eggnet_shuffle_two") {
				sequenceName = "ChatProgram/eggnetsymbolshuffle";
			}
			else if(dungeonName == "Levels/Eggnet/eggnet_invincible_guantlet") {
				sequenceName = "ChatProgram/eggnetgauntlet";
			}
			else if(dungeonName == "Levels/Eggnet/chicken_boss_level")
			{
				if(!DungeonGridManager.dungInstance.exit.gameObject.activeInHierarchy)
				{
					sequenceName = "ChatProgram/eggnetboss";
				}
			}
		}
		else if(netName == "RatNet") {
			if(dungeonName == "Levels/Ratnet/rat_intro") {
				// rat_intro shows the locked sequence until the virus is defeated, then falls back
				// to defaultFile.
				if(!PersistentHubManager.instance.defeatedVirus) {
					sequenceName = "ChatProgram/ratnetlocked";
				}
			}
			else if(dungeonName == "Levels/Ratnet/ratnet_monty_hall"){
				// The static MontyHallNPC.givenIntro flag picks between the before-intro and
				// after-intro files.
				if(MontyHallNPC.givenIntro) {
					sequenceName = "ChatProgram/montyhallafterintro";
				} else {
					sequenceName = "ChatProgram/ratnetmontyhallbeforeintro";
				}
			}
			else if(dungeonName == "Levels/Ratnet/ratnet_bets_level" || dungeonName == "Levels/Ratnet/ratnet_bets_level_2") {
				sequenceName = "ChatProgram/ratnetbets";
			}
			else if(dungeonName == "Levels/Ratnet/rat_boss_level")
			{
				if(!DungeonGridManager.dungInstance.exit.gameObject.activeInHierarchy)
				{
					sequenceName = "ChatProgram/ratnetboss";
				}	
			}
		}
		else if(netName == "SquidNet") {
			// Test order matters: the boss, final hallway, intro and bouncer levels are matched
			// first, so they never get the defeated or money-based files, and the final hallway
			// and intro keep defaultFile. The files chosen below live under Levels/Squidnet rather
			// than ChatProgram.
			if(dungeonName == "Levels/Squidnet/squid_boss_level") {
				if(!DungeonGridManager.dungInstance.exit.gameObject.activeInHierarchy) {
					sequenceName = "ChatProgram/squidnetboss";
				}
			} else if( dungeonName == "Levels/Squidnet/squidnet_final_hallway") {
			} else if( dungeonName == "Levels/Squidnet/squidnet_intro") {
			} else if(dungeonName == "Levels/Squidnet/squidnet_bouncer_hallway") {
				sequenceName = "ChatProgram/squidnetbouncer";
			} else if(GridManager.instance.enemies.Count == 0) {
				sequenceName = "Levels/Squidnet/squid_defeated_default_chat";
			} else {
				if(dungeonName == "Levels/Squidnet/squid_level_1") {
					// Example: on squid_level_1 with money 15 that level's low-money file is
					// chosen; with 20 or more, its default.
					if(GridManager.instance.money < 20) {
						sequenceName = "Levels/Squidnet/squid_level_1_low_money";
					} else {
						sequenceName = "Levels/Squidnet/squid_level_1_default";
					}
				} else if( GridManager.instance.money < 20) {
					// Other SquidNet levels with enemies share one low-money file. Example:
					// squid_level_3 with money 15 gets it, with 25 gets squid_level_3_default, and
					// an unlisted level with 25 keeps defaultFile.
					sequenceName = "Levels/Squidnet/low_money_default";
				} else {
					if(dungeonName == "Levels/Squidnet/squid_level_2") {
						sequenceName = "Levels/Squidnet/squid_level_2_default";
					} else if(dungeonName == "Levels/Squidnet/squid_level_3") {
						sequenceName = "Levels/Squidnet/squid_level_3_default";
					} else if(dungeonName == "Levels/Squidnet/squid_level_4") {
						sequenceName = "Levels/Squidnet/squid_level_4_default";
					} else if(dungeonName == "Levels/Squidnet/squid_level_5" ) {
						sequenceName = "Levels/Squidnet/squid_level_5_default";
					} else if(dungeonName == "Levels/Squidnet/squid_level_6" ) {
						sequenceName = "Levels/Squidnet/squid_level_6_default";
					}
				}
			}
		}
		else if(netName == "CatNet") {
			sequenceName = "ChatProgram/catnet";
		} else if(netName == "DogNet") {
			sequenceName = "ChatProgram/dognet";
		} 
		else if(netName == "Badgehall") {
			// Badgehall switches to the finished sequence once the password with index 9 is
			// learned.
			if(!PersistentHubManager.instance.isPasswordLearned(9)) {
				sequenceName = "ChatProgram/badgehall";
			}
			else { //badgehall finished, returning
				sequenceName = "ChatProgram/finishedbadgehall";
			}
		}
		else if( PersistentHubManager.instance.isDungeonCompleted( netName ) ) {
			// this is to make sure the player cannot use cash exploits in beaten dungeons
			sequenceName = "ChatProgram/archived";
		}

		// Networks named earlier never reach the completed-dungeon test, so only other networks
		// can switch to the archived file; whatever was chosen opens here.
		DungeonGridManager.dungInstance.dungChatWindow.activateFile( sequenceName, string.Format( "{0}.CHAT", catName.ToUpper() ) );
	}	
}

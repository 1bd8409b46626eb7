using UnityEngine;

/// <summary>
/// Rebuilds the current dungeon level on press.
/// </summary>
public class EggProgram : Program
{
	private Player _player;
	
	// called on level init when the dungeon grid manager is first created
	public override void Start() {
		if( GridManager.instance != null ) {
			GridManager.instance.addProgram( this );
		}
		
		// check to see if this icon is currently equipped
		if( addToProgramInventory && _ourSlot == null ) {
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
		if( GridManager.instance.money < cost || _player.inputLocked || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !_player.isOurTurn || !_player.isTurnReady()) {
			return;
		}
		selectedProgram = null;
		GridManager.instance.playClickSound();
		
		// The player's path is stopped before the level is rebuilt beneath it.
		_player.stopFollowingPath();
		
		// The cost is checked above but never deducted here.
		DungeonGridManager.dungInstance.rebuildLevel();
	}
}

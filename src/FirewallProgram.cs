/*
 * Places a firewall piece on the player's cell for its cost. After the money, input and turn
 * checks, it refuses when any piece already there carries the binPow(0) type flag. Otherwise it
 * deducts the cost and instantiates firewallPrefab under the grid. It then copies the player's x
 * and y into the new GridPiece and registers it with addToCurrentGrid.
 */
using UnityEngine;

public class FirewallProgram : Program
{
	public GameObject firewallPrefab;
	protected Player _player;
		
	// program functionality here
	public override void programPressed()
	{
		_player = GridManager.instance.player;
		if( GridManager.instance.money < cost || _player.inputLocked || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !_player.isOurTurn || !_player.isTurnReady()) {
			return;
		}
		
		bool hasBlock = false;
		foreach( GridPiece obj in GridManager.instance.currentGridInhabitants( _player.gridPos ) ) {
			if(obj.hasType(GenericFunctions.binPow(0))) {
				hasBlock = true;
				break;
			}
		}
		
		if( hasBlock ) {
			return;
		}
		
		selectedProgram = null;
		GridManager.instance.playClickSound();
		_player.changeMoney(-cost);
		
		GameObject go = Instantiate(firewallPrefab) as GameObject;
		go.transform.parent = GridManager.instance.transform;
		go.transform.localScale = Vector3.one;
		GridPiece piece = go.GetComponent<GridPiece>();
		piece.x = _player.x;
		piece.y = _player.y;
		GridManager.instance.addToCurrentGrid( piece );
	}	
}

/*
 * Siphons the node under the player for its cost. After the usual money and turn checks, it
 * refuses a node already marked siphoned. It then deducts the cost, reveals every piece on that
 * cell with the binPow(5) type flag as a Treasure, reports each one to the mission, and calls
 * siphonNode on the node.
 */
using UnityEngine;

public class DigProgram : Program
{
	public DigProgram() { }
	
	public override void Start() {
		base.Start();
		tk2dTextMesh text = GetComponentInChildren<tk2dTextMesh>();
		text.text = string.Format("Siphon:\n{0}", GridManager.instance.moneyToStr(cost));
	}

	// program functionality here
	public override void programPressed()
	{
		Player player = GridManager.instance.player;
		if( GridManager.instance.money < cost || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady()) {
			return;
		}
		// don't let player siphon the same node twice
		if( GridManager.instance.currentNode(player.gridPos).siphoned ) {
			return;
		}
		player.changeMoney(-cost);
		foreach(GridPiece obj in GridManager.instance.currentGridInhabitants(player.gridPos)) {
			if(obj.hasType(GenericFunctions.binPow(5))) {
				(obj as Treasure).appear(true);
				GridManager.instance.mission.treasureFound();
			}
		}
		GridManager.instance.currentNode(player.gridPos).siphonNode();
		GridManager.instance.playClickSound();
		selectedProgram = null;
	}
}

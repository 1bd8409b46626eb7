/*
 * Drops a probe piece on the player's cell for its cost. It checks money and turn state but not
 * the input lock, and refuses when a piece with the binPow(4) flag already sits there. Otherwise
 * it plays its own AudioSource instead of the click sound and deducts the cost. It then spawns
 * probePrefab under the grid at the player's x and y and registers it with addToCurrentGrid.
 */
using UnityEngine;

public class ProbeProgram : Program
{
	public GameObject probePrefab;
	protected Player _player;
	
	// Use this for initialization
	public override void Start() {
		base.Start();
		// Label comes from the first text mesh, inactive ones included.
		tk2dTextMesh text = GetComponentsInChildren<tk2dTextMesh>(true)[0];
		text.text = string.Format("Probe:\n{0}", GridManager.instance.moneyToStr(cost));
	}
	// program functionality here
	public override void programPressed()
	{
		_player = GridManager.instance.player;
		if( GridManager.instance.money < cost || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !_player.isOurTurn || !_player.isTurnReady()) {
			return;
		}
		
		bool hasBlock = false;
		foreach( GridPiece obj in GridManager.instance.currentGridInhabitants( _player.gridPos ) ) {
			if(obj.hasType(GenericFunctions.binPow(4))) {
				hasBlock = true;
				break;
			}
		}
		
		if( hasBlock ) {
			return;
		}
		
		selectedProgram = null;
		audio.Play();
		_player.changeMoney(-cost);
		
		GameObject go = Instantiate(probePrefab) as GameObject;
		go.transform.parent = GridManager.instance.transform;
		go.transform.localScale = Vector3.one;
		GridPiece piece = go.GetComponent<GridPiece>();
		piece.x = _player.x;
		piece.y = _player.y;
		GridManager.instance.addToCurrentGrid( piece );
	}	
}

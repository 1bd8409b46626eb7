/*
 * Handles the dungeon's dig/talk button. performSync checks each sync whether the player stands on
 * a living NPC and relabels the button to match. programPressed then either opens that NPC's chat
 * or spends the cost to dig the player's current node. A dig on an unsiphoned node with a buried
 * piece hands control to that piece's onDig. Any other dig siphons the node and shows dust plus a
 * random "nothing" phrase.
 */
using UnityEngine;
using System.Collections.Generic;

 
public class DungeonDigProgram : Program {

	public GameObject dustPrefab;
	public GameObject flyTextPrefab;
	public string[] nothingPhrases = {"Nothing", "Nada", "Empty", "Zilch"};
	
	/// <summary>
	/// Written only by performSync, so a press acts on whatever the latest sync found; true sends
	/// the press to chat instead of digging.
	/// </summary>
	protected bool _overNPC;
	protected BasicNPC _currentNPC;
	
	
	public override void programPressed () {
		Player player = GridManager.instance.player;
		// Presses are ignored unless money covers cost and the player is unlocked in RUN_STATE on
		// a ready turn; talking is gated the same way but costs nothing, since changeMoney runs
		// only after the NPC branch returns.
		if (GridManager.instance.money < cost || player.inputLocked || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady()) {
			return;
		}
		if (_overNPC) {
			DungeonGridManager.dungInstance.playClickSound();
			_currentNPC.onChat();
			return;
		}
		player.changeMoney(-cost);
		player.playAnimation("PlayerDig");
		audio.Play();
		//result can be null
		BuriedPiece buried = GridManager.instance.getBuried(player.gridPos);
		// A node already siphoned falls into the empty-dig branch even when a piece is buried
		// there.
		if (buried != null && !GridManager.instance.currentNode(player.gridPos).siphoned) {
			GridManager.instance.currentNode(player.gridPos).siphonNode();
			buried.onDig ();
			if (!buried.isVisible) {
				(GridManager.instance.currentNode(player.gridPos) as DungeonComputerNode).playAnim("NodeGlitchToDug");
			}
		} else {
			GridManager.instance.currentNode(player.gridPos).siphonNode();
			GameObject dust = Instantiate(dustPrefab) as GameObject;
			dust.transform.parent = GridManager.instance.transform;
			dust.transform.localScale = Vector3.one;
			// Dust sits in grid-local space at the player's coordinates offset by (+0.1875,
			// -0.0625, -0.1).
			dust.transform.localPosition = new Vector3(player.x + 0.1875f, player.y - 0.0625f, player.z - 0.1f);
			
			GameObject flyText = Instantiate(flyTextPrefab) as GameObject;
			FlyText flyTextScript = flyText.GetComponent<FlyText>();
			
			flyText.transform.position = new Vector3(player.transform.position.x, player.transform.position.y + 0.75f, flyText.transform.position.z);
			
			flyTextScript.setText(GlobalFuncs.getRandom(nothingPhrases));
		}
		// The tutorial hears of an empty dig only when nothing is buried, not when a siphoned node
		// hides a piece.
		if (buried == null && Tutorial.instance != null) {
			Tutorial.instance.onDigUpNothing();
		}
		GridManager.instance.playClickSound();
		// Clearing the selection means each selection of the program covers one press.
		Program.selectedProgram = null;
	}
	
	public override void performSync () {
		// Reset every sync so that leaving an NPC's tile restores the "login" label.
		_overNPC = false;
		Vector2 playerPos = DungeonGridManager.dungInstance.player.gridPos;
		IEnumerable<GridPiece>pieces = GridManager.instance.currentGridInhabitants(playerPos);
		foreach (GridPiece piece in pieces) {
			// Dead NPCs are skipped, and the first living one found becomes the chat target.
			if (piece.hasType(GridPiece.NPC_TYPE) && !piece.hasType(GridPiece.DEAD_TYPE)) {
				_overNPC = true;
				_currentNPC = piece as BasicNPC;
				break;
			}
		}
		if (_overNPC) {
			programText.text = "talk";
		} else {
			programText.text = "login";
		}
		programText.Commit();
	}
}

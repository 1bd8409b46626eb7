/*
 * Lets the player pay to freeze an adjacent linked node and at most one enemy on it. Pressing
 * toggles selection, with an extra input-lock check when selecting. onSelect turns on the border
 * of each live DungeonComputerNode neighbour and records it, and onCancel turns those borders off.
 * While selected, performSync accepts a mouse release over a recorded node unless an error window
 * covers the point. It then charges the cost, freezes the first qualifying enemy there and spawns
 * the ice animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceProgram : Program
{
	public GameObject iceButton;
	public GameObject iceCancelButton;
	public AudioClip iceFormSound;
	public GameObject iceAnimPrefab;
	public GameObject enemyIcePrefab;
	
	/// <summary>
	/// Bordered targets; performSync accepts clicks only on these.
	/// </summary>
	protected List<DungeonComputerNode> _changedNodes = new List<DungeonComputerNode>();

	// program functionality here
	public override void programPressed()
	{
		Player player = GridManager.instance.player;
		if(_selected) {
			if(GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady()) {
				return;
			}
			GridManager.instance.playClickSound();
			selectedProgram = null;
		} else {
			if(GridManager.instance.money < cost || player.inputLocked || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady()) {
				return;
			}
			GridManager.instance.playClickSound();
			selectedProgram = this;
		}
	}
	
	public override void onSelect() {
		base.onSelect();
		Player player = GridManager.instance.player;
		player.locked = true;
		iceButton.SetActive(false);
		iceCancelButton.SetActive(true);
		
		_changedNodes.Clear();
		ComputerNode node = GridManager.instance.currentNode(player.gridPos);
		IEnumerable<Vector2> neighbors = node.allNeighbors();
		foreach(Vector2 other in neighbors) {
			// The cast leaves out nodes that are not DungeonComputerNode, so those never become
			// targets.
			DungeonComputerNode neighbor = GridManager.instance.currentNode(other) as DungeonComputerNode;
			if(neighbor == null || !neighbor.alive) {
				continue;
			}
			_changedNodes.Add(neighbor);
			neighbor.activateBorder();
		}
	}
	
	public override void onCancel() {
		base.onCancel();
		Player player = GridManager.instance.player;
		player.locked = false;
		iceButton.SetActive(true);
		iceCancelButton.SetActive(false);
		foreach(DungeonComputerNode neighbor in _changedNodes) {
			neighbor.deactivateBorder();
		}
		_changedNodes.Clear();
	}

	
	public override void performSync() {
		if(_selected) {
			
			Player player = GridManager.instance.player;
			ComputerNode ourNode = GridManager.instance.currentNode(player.gridPos);
			Vector2 mousePos = GridManager.instance.mouseGridPos();
			if(GridManager.instance.inGrid(mousePos) && ourNode != null) {
				// True means the click is allowed: either no error windows exist, or no collider
				// on the Error layer lies under the mouse cell's world position.
				bool inError = (ErrorWindow.numErrorWindows == 0 || !Physics2D.OverlapPoint(GridManager.instance.toWorldPos(mousePos), LayerMask.GetMask("Error")));
				
				bool correct = false;
				DungeonComputerNode mouseNode = GridManager.instance.currentNode(mousePos) as DungeonComputerNode;
				correct = (_changedNodes.Contains(mouseNode));
				
				if(correct) {
					ComputerNode.hoverNode = mouseNode;
					if(InputMan.mouseUp && inError) {
						selectedProgram = null;
						player.changeMoney(-cost);
						audio.Play();
						
						foreach(GridPiece obj in GridManager.instance.currentGridInhabitants(mouseNode.gridPos)) {
							// The first inhabitant with the binPow(3) flag and without binPow(16)
							// is cast to Enemy and frozen with a fresh enemyIcePrefab instance;
							// the break limits this to one piece.
							if(obj.hasType(GenericFunctions.binPow(3)) && !obj.hasType(GenericFunctions.binPow(16))) {
								GameObject go = Instantiate(enemyIcePrefab) as GameObject;
								(obj as Enemy).freeze( go );
								break;
							}
						}
						
						// Placed at the node's position, shifted 1.9 units toward negative z.
						GameObject iceAnim = Instantiate(iceAnimPrefab, mouseNode.transform.position - Vector3.forward * 1.9f, Quaternion.identity) as GameObject;
						// Squid nodes get onFreeze and the TurnForm animation; every other node
						// plays IdleForm.
						SquidNode squidCheck = mouseNode as SquidNode;
						if(squidCheck != null) {
							squidCheck.onFreeze();
							iceAnim.GetComponent<Animator>().Play("TurnForm");
						} else {
							iceAnim.GetComponent<Animator>().Play("IdleForm");
						}
					}
				} else  {
					ComputerNode.hoverNode = null;
				}
			} else  {
				ComputerNode.hoverNode = null;
			}
		}
	}
}

/*
 * Lets the player pay to remove a link between their node and one it is linked to, mirroring the
 * connect program but clearing exits instead of setting them. programPressed toggles selection and
 * selects only when the node's allNeighbors yields something. onSelect highlights every linked
 * neighbour and records it in _changedNodes, and onCancel restores those sprites. While selected,
 * performSync takes a mouse release over any position the player's node neighbours, clears the
 * exit pair on both nodes and charges the cost.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisconnectProgram : Program
{
	public GameObject disconnectButton;
	public GameObject disconnectCancelButton;
	public tk2dTextMesh disconnectText;
	
	/// <summary>
	/// Nodes highlighted in onSelect, kept so onCancel can restore their sprites; performSync does
	/// not consult this list.
	/// </summary>
	protected List<ComputerNode> _changedNodes = new List<ComputerNode>();
	
	// Use this for initialization
	public override void Start() {
		base.Start();
		// Cost label; Commit pushes the text to the mesh.
		disconnectText.text = string.Format("Sever:\n{0}", GridManager.instance.moneyToStr(cost));
		disconnectText.Commit();
	}

	public override void programPressed()
	{
		Player player = GridManager.instance.player;
		// A press while selected deselects without a money check.
		if(_selected) {
			if(GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady()) {
				return;
			}
			GridManager.instance.playClickSound();
			selectedProgram = null;
		} else {
			// Cost gates selection but is taken only when a link is cut.
			if(GridManager.instance.money < cost || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady()) {
				return;
			}
			
			bool anyNeighbors = false;
			ComputerNode node = GridManager.instance.currentNode(player.gridPos);
			IEnumerable<Vector2> neighbors = node.allNeighbors();
			// The loop only tests whether the neighbours yield any element; none refuses
			// selection.
			foreach(Vector2 other in neighbors) {
				anyNeighbors = true;
				break;
			}
			
			if(!anyNeighbors) {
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
		GridManager.instance.moveMoneyText.text = "-"  + GridManager.instance.moneyToStr(cost);
		GridManager.instance.moveMoneyText.Commit();
		disconnectButton.SetActive(false);
		disconnectCancelButton.SetActive(true);
		
		ComputerNode node = GridManager.instance.currentNode(player.gridPos);
		
		_changedNodes.Clear();
		IEnumerable<Vector2> neighbors = node.allNeighbors();
		// Each linked neighbour gets the green and bright warp sprites, the same marking the
		// connect program gives its targets.
		foreach(Vector2 other in neighbors) {
			ComputerNode neighbor = GridManager.instance.currentNode(other);
			_changedNodes.Add(neighbor);
			neighbor.changeSprite(neighbor.greenSprite, neighbor.brightWarpSprite);
		}
	}
	
	public override void onCancel() {
		base.onCancel();
		Player player = GridManager.instance.player;
		player.locked = false;
		disconnectButton.SetActive(true);
		disconnectCancelButton.SetActive(false);
		foreach(ComputerNode node in _changedNodes) {
			node.changeSprite(node.normalSprite, node.yellowSprite);
		}
		_changedNodes.Clear();
	}
	
	public override void performSync() {
		if(_selected) {
			Player player = GridManager.instance.player;
			ComputerNode ourNode = GridManager.instance.currentNode(player.gridPos);
			Vector2 mousePos = GridManager.instance.mouseGridPos();
			if(GridManager.instance.inGrid(mousePos) && ourNode != null) {
				ComputerNode mouseNode = GridManager.instance.currentNode(mousePos);
				// Accepts a target by asking the player's node whether the position neighbours it,
				// not by checking the highlight list.
				if(ourNode.isNeighboringPos(mousePos)) {
					
					ComputerNode.hoverNode = mouseNode;
					if(InputMan.mouseUp) {	
						selectedProgram = null;
						
						// Same offset-to-direction table as connecting, with exits and line
						// objects switched off on both ends. Example: ours at (5,2) and the mouse
						// node at (6,1) match the down-right branch, clearing our downRight exit
						// and the mouse node's upLeft exit.
						if(ourNode.gridPos.x == mouseNode.gridPos.x && ourNode.gridPos.y == mouseNode.gridPos.y - 1) {
							ourNode.upExit = false;
							ourNode.upLine.SetActive(false);
							mouseNode.downExit = false;
							mouseNode.downLine.SetActive(false);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x - 1 && ourNode.gridPos.y == mouseNode.gridPos.y - 1) {
							ourNode.upRightExit = false;
							ourNode.upRightLine.SetActive(false);
							mouseNode.downLeftExit = false;
							mouseNode.downLeftLine.SetActive(false);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x - 1 && ourNode.gridPos.y == mouseNode.gridPos.y) {
							ourNode.rightExit = false;
							ourNode.rightLine.SetActive(false);
							mouseNode.leftExit = false;
							mouseNode.leftLine.SetActive(false);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x - 1 && ourNode.gridPos.y == mouseNode.gridPos.y + 1) {
							ourNode.downRightExit = false;
							ourNode.downRightLine.SetActive(false);
							mouseNode.upLeftExit = false;
							mouseNode.upLeftLine.SetActive(false);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x && ourNode.gridPos.y == mouseNode.gridPos.y + 1) {
							ourNode.downExit = false;
							ourNode.downLine.SetActive(false);
							mouseNode.upExit = false;
							mouseNode.upLine.SetActive(false);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x + 1 && ourNode.gridPos.y == mouseNode.gridPos.y + 1) {
							ourNode.downLeftExit = false;
							ourNode.downLeftLine.SetActive(false);
							mouseNode.upRightExit = false;
							mouseNode.upRightLine.SetActive(false);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x + 1 && ourNode.gridPos.y == mouseNode.gridPos.y) {
							ourNode.leftExit = false;
							ourNode.leftLine.SetActive(false);
							mouseNode.rightExit = false;
							mouseNode.rightLine.SetActive(false);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x + 1 && ourNode.gridPos.y == mouseNode.gridPos.y - 1) {
							ourNode.upLeftExit = false;
							ourNode.upLeftLine.SetActive(false);
							mouseNode.downRightExit = false;
							mouseNode.downRightLine.SetActive(false);
						}
						// The charge follows the cut, and the AudioSource on this object plays.
						player.changeMoney(-cost);
						audio.Play();
					}
				} else {
					ComputerNode.hoverNode = null;
				}
			} else {
				ComputerNode.hoverNode = null;
			}
		}
	}
}

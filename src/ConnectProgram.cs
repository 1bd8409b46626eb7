/*
 * Lets the player pay to add a link between their current node and an adjacent node that is not
 * yet linked to it. programPressed acts as a toggle: pressing while selected clears the selection.
 * When unselected, it checks money and turn state and that at least one of the eight surrounding
 * cells holds an unlinked node, then sets selectedProgram to this. onSelect fills _changedNodes
 * with those nodes and highlights them, and onCancel restores their sprites and empties the list.
 * While selected, performSync waits for a mouse release over a listed node, sets matching exits on
 * both nodes, then charges the cost.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConnectProgram : Program
{
	public GameObject connectButton;
	public GameObject connectCancelButton;
	public tk2dTextMesh connectText;

	/// <summary>
	/// Nodes highlighted by onSelect; performSync accepts clicks only on these, and onCancel resets
	/// exactly these.
	/// </summary>
	protected List<ComputerNode> _changedNodes = new List<ComputerNode>();
		
	public override void Start() {
		base.Start();
		// Button label shows the cost through moneyToStr; Commit applies the new text to the mesh.
		connectText.text = string.Format("Connect:\n{0}", GridManager.instance.moneyToStr(cost));
		connectText.Commit();
	}
	
	// program functionality here
	public override void programPressed()
	{
		Player player = GridManager.instance.player;
		// While selected, a press only deselects, so money is not rechecked.
		if(_selected) {
			if(GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady()) {
				return;
			}
			GridManager.instance.playClickSound();
			selectedProgram = null;
		} else {
			// Money is compared here but taken only in performSync, when a link is made.
			if(GridManager.instance.money < cost || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady()) {
				return;
			}
			
			bool anyNeighbors = false;
			ComputerNode node = GridManager.instance.currentNode(player.gridPos);
				
			// Scans the 3x3 block around the player, skipping the centre, cells outside the grid
			// and cells without a node. A node counts when it is not already a neighbour of the
			// player's node. Example: a player at (4,4) checks x and y from 3 to 5.
			for(int i = (int)player.gridPos.x - 1; i <= (int)player.gridPos.x + 1; i++) {
				for(int j = (int)player.gridPos.y - 1; j <= (int)player.gridPos.y + 1; j++) {
					if(i == (int)player.gridPos.x && j == (int)player.gridPos.y) {
						continue;
					}
					Vector2 cell = new Vector2(i, j);
					if(!GridManager.instance.inGrid(cell)) {
						continue;
					}
					ComputerNode newNode = GridManager.instance.currentNode(cell);
					if(newNode == null) {
						continue;
					}
					
					if(!node.isNeighboringPos(cell)) {
						anyNeighbors = true;
						// The inner break plus the outer check stop both loops at the first
						// candidate.
						break;
					}
				}
				
				if(anyNeighbors) {
					break;
				}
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
		connectButton.SetActive(false);
		connectCancelButton.SetActive(true);
		
		ComputerNode node = GridManager.instance.currentNode(player.gridPos);
		
		_changedNodes.Clear();
		// Same scan as in programPressed; keeping the two in step means a selection the press
		// allowed finds the candidates it saw.
		for(int i = (int)player.gridPos.x - 1; i <= (int)player.gridPos.x + 1; i++) {
				for(int j = (int)player.gridPos.y - 1; j <= (int)player.gridPos.y + 1; j++) {
					if(i == (int)player.gridPos.x && j == (int)player.gridPos.y) {
						continue;
					}
					Vector2 cell = new Vector2(i, j);
					if(!GridManager.instance.inGrid(cell)) {
						continue;
					}
					ComputerNode newNode = GridManager.instance.currentNode(cell);
					if(newNode == null) {
						continue;
					}
					
					if(!node.isNeighboringPos(cell)) {
						_changedNodes.Add(newNode);
						// Candidates get the green and bright warp sprites; onCancel swaps them
						// back to normal and yellow.
						newNode.changeSprite(newNode.greenSprite, newNode.brightWarpSprite);
					}
				}
		}
	}
	
	public override void onCancel() {
		base.onCancel();
		Player player = GridManager.instance.player;
		player.locked = false;
		connectButton.SetActive(true);
		connectCancelButton.SetActive(false);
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
			// Needs the mouse inside the grid and the player standing on a node; otherwise the
			// hover is cleared.
			if(GridManager.instance.inGrid(mousePos) && ourNode != null) {
				bool correct = false;
				ComputerNode mouseNode = GridManager.instance.currentNode(mousePos);
				// A cell without a node yields null, which the list never holds, so it fails this
				// test.
				correct = (_changedNodes.Contains(mouseNode));
				
				if(correct) {
					ComputerNode.hoverNode = mouseNode;
					if(InputMan.mouseUp) {	
						selectedProgram = null;
						
						// Picks the exit pair from the offset between the nodes, setting one side
						// and its opposite so the link shows on both ends. Example: ours at (3,4)
						// and the mouse node at (3,5) set our up exit and the mouse node's down
						// exit.
						if(ourNode.gridPos.x == mouseNode.gridPos.x && ourNode.gridPos.y == mouseNode.gridPos.y - 1) {
							ourNode.upExit = true;
							ourNode.upLine.SetActive(true);
							mouseNode.downExit = true;
							mouseNode.downLine.SetActive(true);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x - 1 && ourNode.gridPos.y == mouseNode.gridPos.y - 1) {
							ourNode.upRightExit = true;
							ourNode.upRightLine.SetActive(true);
							mouseNode.downLeftExit = true;
							mouseNode.downLeftLine.SetActive(true);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x - 1 && ourNode.gridPos.y == mouseNode.gridPos.y) {
							ourNode.rightExit = true;
							ourNode.rightLine.SetActive(true);
							mouseNode.leftExit = true;
							mouseNode.leftLine.SetActive(true);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x - 1 && ourNode.gridPos.y == mouseNode.gridPos.y + 1) {
							ourNode.downRightExit = true;
							ourNode.downRightLine.SetActive(true);
							mouseNode.upLeftExit = true;
							mouseNode.upLeftLine.SetActive(true);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x && ourNode.gridPos.y == mouseNode.gridPos.y + 1) {
							ourNode.downExit = true;
							ourNode.downLine.SetActive(true);
							mouseNode.upExit = true;
							mouseNode.upLine.SetActive(true);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x + 1 && ourNode.gridPos.y == mouseNode.gridPos.y + 1) {
							ourNode.downLeftExit = true;
							ourNode.downLeftLine.SetActive(true);
							mouseNode.upRightExit = true;
							mouseNode.upRightLine.SetActive(true);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x + 1 && ourNode.gridPos.y == mouseNode.gridPos.y) {
							ourNode.leftExit = true;
							ourNode.leftLine.SetActive(true);
							mouseNode.rightExit = true;
							mouseNode.rightLine.SetActive(true);
						} else if(ourNode.gridPos.x == mouseNode.gridPos.x + 1 && ourNode.gridPos.y == mouseNode.gridPos.y - 1) {
							ourNode.upLeftExit = true;
							ourNode.upLeftLine.SetActive(true);
							mouseNode.downRightExit = true;
							mouseNode.downRightLine.SetActive(true);
						}
						// The cost is charged after the link is drawn, and the AudioSource on this
						// object plays.
						player.changeMoney(-cost);
						audio.Play();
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

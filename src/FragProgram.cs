/*
 * Lets the player pay to destroy everything on an adjacent linked cell. Pressing toggles selection
 * and plays startFragSound when selecting. onSelect colours each live linked neighbour red and
 * records it, and onCancel restores those sprites. While selected, performSync targets any
 * position the player's node neighbours. A mouse release there plays explosionSound, calls die on
 * every piece on that cell and charges the cost.
 */
using UnityEngine;
using System.Collections.Generic;

public class FragProgram : Program
{
	public AudioClip startFragSound;
	public AudioClip explosionSound;
	public GameObject fragButton;
	public GameObject fragCancelButton;
	
	protected List<ComputerNode> _changedNodes = new List<ComputerNode>();
	
	public override void Start() {
		base.Start();
		// The true flag includes inactive children, so the first text mesh is found even while its
		// button is hidden.
		tk2dTextMesh text = GetComponentsInChildren<tk2dTextMesh>(true)[0];
		text.text = string.Format("Frag:\n{0}", GridManager.instance.moneyToStr(cost));
	}
	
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
			if(GridManager.instance.money < cost || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady()) {
				return;
			}
			audio.PlayOneShot(startFragSound);
			selectedProgram = this;
		}
	}
	
	public override void onSelect() {
		base.onSelect();
		Player player = GridManager.instance.player;
		player.locked = true;
		GridManager.instance.moveMoneyText.text = "-"  + GridManager.instance.moneyToStr(cost);
		GridManager.instance.moveMoneyText.Commit();
		fragButton.SetActive(false);
		fragCancelButton.SetActive(true);
		
		ComputerNode node = GridManager.instance.currentNode(player.gridPos);
		
		_changedNodes.Clear();
		IEnumerable<Vector2> neighbors = node.allNeighbors();
		foreach(Vector2 other in neighbors) {
			ComputerNode neighbor = GridManager.instance.currentNode(other);
			// Only existing, live neighbours are highlighted; the target test in performSync does
			// not check alive.
			if(neighbor != null && neighbor.alive) {
				_changedNodes.Add(neighbor);
				neighbor.changeSprite(neighbor.redSprite, neighbor.brightRedSprite);
			}
		}
	}
	
	public override void onCancel() {
		base.onCancel();
		Player player = GridManager.instance.player;
		player.locked = false;
		fragButton.SetActive(true);
		fragCancelButton.SetActive(false);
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
				if(ourNode.isNeighboringPos(mousePos)) {
					ComputerNode mouseNode = GridManager.instance.currentNode(mousePos);
					ComputerNode.hoverNode = mouseNode;
					if(InputMan.mouseUp) {	
						audio.PlayOneShot(explosionSound);
						// Every inhabitant of the cell is killed, whatever its type.
						foreach( GridPiece piece in GridManager.instance.currentGridInhabitants(mousePos) ) {
							piece.die();
						}
						selectedProgram = null;
						// Cost is deducted after the pieces die.
						player.changeMoney(-cost);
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

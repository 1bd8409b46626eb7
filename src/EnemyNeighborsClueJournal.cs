/*
 * When dug up, counts enemy pieces on the cells that neighbour the dungeon exit's node and puts
 * that count into the scrolling-text custom value. It then opens the journal chat file and fades
 * and unsiphons the dig node.
 */
using UnityEngine;

public class EnemyNeighborsClueJournal : BuriedJournal {
	public override void finishDig () {
		Vector2 exitPos = DungeonGridManager.dungInstance.exit.gridPos;
		ComputerNode exitNode = DungeonGridManager.dungInstance.currentNode(exitPos);
		
		int numEnemyNeighbors = 0;
		foreach (Vector2 neighborPos in exitNode.allNeighbors()) {
			// Every enemy inhabitant adds one, so two enemies sharing a neighbour cell count as
			// two.
			foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(neighborPos)) {
				if (piece.hasType(Enemy.ENEMY_TYPE)) {
					numEnemyNeighbors++;
				}
			}
		}

		BasicScrollingText.CUSTOM_VAL_0 = numEnemyNeighbors.ToString();

		_appearing = false;
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(filename, titleText);

		alpha = 0f;
		_digNode.playAnim("NodeGlitchToEmpty");
		GridManager.instance.currentNode(_gridPos).unsiphonNode();
	}
}

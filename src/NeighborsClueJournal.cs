/*
 * When dug up, counts the exit node's neighbours, stores the count as CUSTOM_VAL_0 for scrolling
 * text, opens the journal chat, hides the piece and plays the empty animation on its node.
 */
using UnityEngine;

public class NeighborsClueJournal : BuriedJournal {
	public NeighborsClueJournal() {}

	public override void finishDig () {

		Vector2 exitLoc = DungeonGridManager.dungInstance.exit.gridPos;
		ComputerNode exitNode = DungeonGridManager.dungInstance.currentNode(exitLoc);
		int numNeighbors = 0;
		foreach(Vector2 neighbor in exitNode.allNeighbors()) {
			numNeighbors++;
		}

		BasicScrollingText.CUSTOM_VAL_0 = numNeighbors.ToString();

		_appearing = false;
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(filename, titleText);
		alpha = 0.0f;
		_digNode.playAnim("NodeGlitchToEmpty");
		GridManager.instance.currentNode(_gridPos).unsiphonNode();
	}
}

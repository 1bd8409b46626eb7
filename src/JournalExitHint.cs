/*
 * Loads the journal text and, when an exit exists, fills three placeholders before showing the
 * text in lowercase. DIR becomes a grid edge the exit sits on, DISGUISE a disguised exit's name,
 * and NEIGHBORS the exit node's neighbour count.
 */
using UnityEngine;
using System.Collections.Generic;

public class JournalExitHint : BuriedJournal {
	protected override void activateTextFile () {
		TextAsset journalText = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		string displayText = journalText.text;
		if (DungeonGridManager.dungInstance.exit != null) {
			DungeonExit exit = DungeonGridManager.dungInstance.exit;

			// Each edge the exit touches is a candidate, so a corner exit offers two sides, e.g.
			// (0,0) gives DOWN or LEFT.
			List<GridPiece.Dir> possibleDirs = new List<GridPiece.Dir>(2);
			if ((int)exit.gridPos.y == GridManager.instance.gridHeight - 1) {
				possibleDirs.Add(GridPiece.Dir.UP);
			}
			if ((int)exit.gridPos.x == GridManager.instance.gridWidth - 1) {
				possibleDirs.Add(GridPiece.Dir.RIGHT);
			}
			if ((int)exit.gridPos.y == 0) {
				possibleDirs.Add(GridPiece.Dir.DOWN);
			}
			if ((int)exit.gridPos.x == 0) {
				possibleDirs.Add(GridPiece.Dir.LEFT);
			}

			GridPiece.Dir exitDir = GlobalFuncs.getRandom(possibleDirs);

			// "top" remains the text if the chosen direction matches no case below.
			string dirString = "top";
			switch (exitDir) {
			case GridPiece.Dir.UP:
				dirString = "top"; break;
			case GridPiece.Dir.RIGHT:
				dirString = "right"; break;
			case GridPiece.Dir.DOWN:
				dirString = "bottom"; break;
			case GridPiece.Dir.LEFT:
				dirString = "left"; break;
			}
			displayText = displayText.Replace("DIR", dirString);

			if (exit as DisguisedExit != null) {
				DisguisedExit disguiseExit = exit as DisguisedExit;
				displayText = displayText.Replace("DISGUISE", disguiseExit.disguiseName);
			}

			ComputerNode exitNode = GridManager.instance.currentNode(exit.gridPos);
			int numNeighbors = 0;
			// Counts every position allNeighbors yields, whatever stands there.
			foreach (Vector2 neighbor in exitNode.allNeighbors()) {
				numNeighbors++;
			}
			displayText = displayText.Replace("NEIGHBORS", numNeighbors.ToString());
		}

		// Lowercasing comes after substitution, so inserted names are lowercased too.
		DungeonGridManager.dungInstance.dungTextWindow.activateText(displayText.ToLower(), titleText);
	}
}

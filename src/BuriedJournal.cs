using UnityEngine;

/// <summary>
/// A buried text file: digging it up opens filename in the dungeon's text window under titleText.
/// The journal then sinks back into its node, so it can be dug and read again; closing the text
/// sends onDigFunction, when one is set, to the dungeon manager the first time only.
/// </summary>
public class BuriedJournal : BuriedPiece {
	public string filename;
	public string titleText;
	public string onDigFunction;

	protected bool _activatedFunction;

	public override void initType() {
		_type |= JOURNAL_TYPE;
		base.initType();
	}

	public override void finishDig() {
		_appearing = false;
		DungeonGridManager.dungInstance.textWindowCloseEvent = new DungeonGridManager.BasicEvent(onTextFileClose);
		activateTextFile();
		alpha = 0.0f;
		_digNode.playAnim("NodeGlitchToEmpty");
		GridManager.instance.currentNode(_gridPos).unsiphonNode();
	}

	protected virtual void activateTextFile() {
		DungeonGridManager.dungInstance.dungTextWindow.activateFile(filename, titleText);
	}

	protected virtual void onTextFileClose() {
		if(onDigFunction != string.Empty && onDigFunction != null && !_activatedFunction) {
			DungeonGridManager.dungInstance.gameObject.SendMessage(onDigFunction);
			_activatedFunction = true;
		}
	}
}

/*
 * Buried store that opens a store window when dug. A first dig on an invisible store starts its
 * appear effect on the node. A dig once it shows unsiphons the node, hides the store again, plays
 * the node's glitch-to-empty animation and opens the window.
 */
using UnityEngine;

public class DungeonStore : BuriedPiece {
	
	protected GridManager.GameState _lastState;
	
	public StoreWindow storeWindow;
	public Vector3 storeWindowStartPos;
	
	public override void Start () {
		base.Start();
		storeWindow.transform.position = storeWindowStartPos;
	}
	
	public override void onDig () {
		if (!_alive) {
			return;
		}
		if (alpha > 0.0f) {
			finishDig();
			return;
		}
		z = -0.3f;
		Color startAlpha = GlobalFuncs.alphaColor(_spriteRender.color, 0.0f);
		Color endAlpha = GlobalFuncs.alphaColor(_spriteRender.color, 1.0f);	
		_digNode = GridManager.instance.currentNode(_gridPos) as DungeonComputerNode;
		_appearing = true;
	}
	
	public override void finishDig () {
		GridManager.instance.currentNode(_gridPos).unsiphonNode();
		alpha = 0.0f;
		// _digNode is assigned only in onDig's appear path, so this relies on that path having run
		// earlier.
		_digNode.playAnim("NodeGlitchToEmpty");
		storeWindow.openStore();
	}
	
	public void storeClosed () {
	}
	
}

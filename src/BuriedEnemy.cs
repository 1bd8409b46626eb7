using UnityEngine;

/// <summary>
/// An enemy buried under a node: digging it up starts a battle against matchEnemyPrefabs. Winning
/// kills the piece; when the player retreats or the battle ends peacefully, undoDig buries it
/// again so the node can be dug once more.
/// </summary>
public class BuriedEnemy : BuriedPiece {
	public GameObject[] matchEnemyPrefabs;

	public override void finishDig() {
		BattleSettings settings = new BattleSettings();
		settings.enemyPrefabs = matchEnemyPrefabs;

		DungeonEnemy.currentEnemySprite = _spriteRender.sprite;
		DungeonGridManager.dungInstance.enterBattle(this, settings);
	}

	public void undoDig() {
		alpha = 0.0f;
		GridManager.instance.currentNode(_gridPos).unsiphonNode();
		_digNode.playAnim("NodeGlitchToEmpty");
	}
}

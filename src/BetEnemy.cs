using UnityEngine;

/// <summary>
/// A dungeon enemy that bets on how its battle ends. When the battle is won or ends peacefully,
/// didWinBet checks the bet: a won bet lets the enemy die as usual, a lost one shows betFailedFile
/// in the chat window and the enemy stays.
/// </summary>
public abstract class BetEnemy : DungeonEnemy {
	public string betFailedFile;

	/// <summary>
	/// Reads the state the last battle left; may pick a more fitting betFailedFile and set the
	/// values the chat shows.
	/// </summary>
	public abstract bool didWinBet();

	public override void die() {
		if(_alive && !didWinBet()) {
			DungeonEnemy.currentEnemyName = _enemyName;
			DungeonEnemy.currentEnemySprite = _canonicalSprite;
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(betFailedFile, introTextTitle);
			return;
		}
		base.die();
	}

	public override void onPeacefulBattleEnd() {
		die();
	}
}

/*
 * Shows the cat photo intro chat the first time a cat enemy approaches, deferring it past an enemy
 * sneak attack, and otherwise falls back to LevelIntro behaviour. The static seenCatBattleIntro
 * flag is shared by every instance.
 */
using UnityEngine;

public class CatTutorial : LevelIntro {
	public bool showIntro;
	
	protected bool _waitingForSneakAttackToEnd;
	protected bool _resetSeenIntroOnBattleEnd;
	
	// shared between catnets on the same level
	protected static bool seenCatBattleIntro = false;
	/// <summary>
	/// When true, entering game state marks the intro as already seen, which suppresses the photo
	/// chat.
	/// </summary>
	public bool dontShowPhotoTextOnLoadedGame = true;
	public override void onGameState() {
		if(showIntro)
			base.onGameState();
		if(dontShowPhotoTextOnLoadedGame)
			seenCatBattleIntro = true;
	}
	
	public override void onEnemyApproachClose () {
		if(!seenCatBattleIntro) {
			// On the enemy's turn, the chat waits for onEnemySneakAttackEnd instead.
			if(!MatchManager.instance.isOurTurn) {
				_waitingForSneakAttackToEnd = true;
			}
			else {
				MatchManager.instance.activateChatWindow("catnet/catphotointro", "SELF.CHAT");
				seenCatBattleIntro = true;
			}
		}
		else {
			base.onEnemyApproachClose();
		}
	}
	
	public override void onEnemySneakAttackEnd() {
		if(_waitingForSneakAttackToEnd) {
			// If another text is already open, the intro is skipped for now. The flag is then
			// cleared again at battle end so a later approach can show it.
			if(MatchManager.instance.currentState != MatchManager.GameState.TEXT_STATE) {
				MatchManager.instance.activateChatWindow("catnet/catphotointro", "SELF.CHAT");
				_resetSeenIntroOnBattleEnd = false;
			}
			else {
				_resetSeenIntroOnBattleEnd = true;
			}
			
			seenCatBattleIntro = true;
			_waitingForSneakAttackToEnd = false;
		}
	}
	
	public override void onBattleFinished () {
		if(_resetSeenIntroOnBattleEnd) {
			seenCatBattleIntro = false;
		}
	}
}

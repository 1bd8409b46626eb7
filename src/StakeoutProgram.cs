/*
 * Stakeout program: if money covers its cost and the player's turn is ready, it clears the
 * selected program and has the player end the turn at the next sync.
 */
using UnityEngine;

public class StakeoutProgram : Program
{
	protected Player _player;

	public StakeoutProgram()
		: base()
	{

	}

	public override void programPressed()
	{
		_player = GridManager.instance.player;
		if (GridManager.instance.money < cost || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !_player.isOurTurn || !_player.isTurnReady())
			return;

		Program.selectedProgram = null;

		GridManager.instance.playClickSound();

		_player.endTurnNextSync = true;
	}
}

using UnityEngine;

/// <summary>
/// Starts the event sequence on load or game state, counts buns dug up on a pulsing "n/3" label,
/// and unlocks the exit from the third bun on.
/// </summary>
public class ZenigataAmbush : Tutorial 
{
	public PulseText bunNumText;

	protected int _numBuns;

	public override void onNewLevelLoad()
	{
		EventSequence.eventInstance.beginEventSequence();
	}

	public override void onGameState()
	{
		EventSequence.eventInstance.beginEventSequence();
	}

	public override void bunDugUp()
	{
		_numBuns++;
		bunNumText.setText(string.Format("Bun Buns: {0}/3", _numBuns));
		bunNumText.startPulse();
		if (_numBuns >= 3)
		{
			DungeonGridManager.dungInstance.unlockExit();
		}
	}
}

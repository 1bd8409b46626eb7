/*
 * Tracks the player's step count on a pulsing "Steps: n/limit" label. Once the count reaches
 * increaseSecuritySteps it raises security a single time: an alert sound, a glitching banner, and
 * a one-level defcon increase on every unactivated computer node except the one on the player's
 * cell.
 */
using UnityEngine;

public class IncreaseSecurityOnStep : MonoBehaviour
{
	public PulseText stepNumText;

	protected bool _haveIncreasedSecurity;
	protected int _lastNumSteps;
	public int increaseSecuritySteps = 3;
	
	private void Start()
	{
		stepNumText.setText(string.Format("Steps: 0/{0}", increaseSecuritySteps));
	}
	
	void Update()
	{
		if(GridManager.instance.player == null)
			return;
		
		if(!_haveIncreasedSecurity)
		{
			// The label updates only when the count grows, so it pulses once per new step. With a
			// limit of 3, steps 1, 2 and 3 show 1/3, 2/3 and 3/3, and the third step also triggers
			// the increase.
			if(GridManager.instance.player.stepsTaken > _lastNumSteps)
			{
				_lastNumSteps = GridManager.instance.player.stepsTaken;
				stepNumText.setText(string.Format("Steps: {0}/{1}",_lastNumSteps,increaseSecuritySteps));
				stepNumText.startPulse();
			}

			if(GridManager.instance.player.stepsTaken >= increaseSecuritySteps)
			{
				// The flag is set first, so the increase happens only once per object.
				_haveIncreasedSecurity = true;
				GlobalAudio.instance.audio.PlayOneShot(DungeonGridManager.dungInstance.alertSound);
				DungeonGridManager.dungInstance.securityIncreaseText.setText("Security Increased!");
				DungeonGridManager.dungInstance.securityIncreaseText.doGlitchInAndOut();
				for(int i = 0; i < GridManager.instance.gridWidth; i++)
				{
					for(int j = 0; j < GridManager.instance.gridHeight; j++)
					{
						if(GridManager.instance.player.gridPos == new Vector2(i,j))
							continue;
						ComputerNode n = GridManager.instance.currentNode(new Vector2(i,j));
						if(n != null && !n.nodeActivated()) {
							(n as DungeonComputerNode).defconLevel++;
						}
					}
				}
			}
		}
	}
}

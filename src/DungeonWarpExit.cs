/*
 * Exit that is fully visible from the start and, when dug, sets the hub to open with its secrets
 * folder. The first time, while the hub's virus flag is off, it unlocks "secrets1", sets the flag,
 * hides the player behind a zap and plays the exit sound before starting the event sequence. Later
 * digs unlock the same file and exit to level index 22.
 */
using UnityEngine;
 
public class DungeonWarpExit : DungeonExit {
	
	public override void Start () {
		base.Start();
		// Unlike the base exit, visibility here does not depend on the starting alpha.
		alpha = 1.0f;
		(GridManager.instance.currentNode(_gridPos) as DungeonComputerNode).playAnim("NodeIdle");
		(GridManager.instance.currentNode(_gridPos) as DungeonComputerNode).waitOneFrameToActivate = true;
	}
	
	public override void finishDig () {
		if (DungeonGridManager.dungInstance != null) {
			
			HubManager.startWithSecretsFolderOpen = true;
			
			// Setting hasVirus on the first pass makes every later dig take the else branch.
			if (!PersistentHubManager.instance.hasVirus) {
				PersistentHubManager.instance.fileUnlocked("secrets1");
				
				PersistentHubManager.instance.hasVirus = true;
				
				Player player = DungeonGridManager.dungInstance.player;
				
				Instantiate(DungeonGridManager.dungInstance.ballZapPrefab, player.spriteRender.transform.position, Quaternion.identity);
				player.gameObject.SetActive(false);
				
				GlobalAudio.instance.audio.PlayOneShot(DungeonGridManager.dungInstance.exitSound);
				EventSequence.eventInstance.beginEventSequence();
			} else {
				PersistentHubManager.instance.fileUnlocked("secrets1");
				
				DungeonGridManager.dungInstance.exitLevel(22);
			}
		}
	}
}

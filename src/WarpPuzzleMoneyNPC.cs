/*
 * An NPC that tops up a player who is short of money. Below 25, it shows a not-enough-money chat
 * and grants 25 when that chat closes; otherwise it shows its normal chat.
 */
using UnityEngine;

public class WarpPuzzleMoneyNPC : BasicNPC {
	public AudioClip cashSound;
	public GameObject moneyGainFlyTextPrefab;
	public string notEnoughMoneyFilename = "town/warppuzzlenotenoughmoney";
	
	public override void onChat() {
		// Sets the shared current enemy name and sprite so the chat window shows this NPC.
		DungeonEnemy.currentEnemyName = npcName;
		DungeonEnemy.currentEnemySprite = _canonicalSprite;
		if(GridManager.instance.money < 25) {
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(notEnoughMoneyFilename, npcName.ToUpper() + ".CHAT");
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(giveMoney);
		}
		else {
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(npcChatFilename, npcName.ToUpper() + ".CHAT");
		}		
	}
	
	public void giveMoney() {
		DungeonGridManager.dungInstance.money += 25;
		GlobalAudio.instance.audio.PlayOneShot(cashSound);
		GameObject flyText = Instantiate(moneyGainFlyTextPrefab) as GameObject;
		FlyText ft = flyText.GetComponent<FlyText>();
		// Places the fly text at the NPC while keeping the prefab's depth, and aims it at the
		// money display.
		flyText.transform.position = new Vector3(transform.position.x, transform.position.y, flyText.transform.position.z);
		ft.target = GridManager.instance.moneyText.gameObject;
		ft.setText("+$25");
	}
}

/*
 * An NPC that demands money. Its chat shows the price, and closing the chat opens a confirm window
 * after 0.3 seconds. Confirming either takes the money and shows the money-given chat, whose
 * closing kills the NPC, or shows the not-enough-money chat.
 */
using UnityEngine;

public class MoneyDemandingNPC : BasicNPC {
	public int moneyDamanded = 300;
	public AudioClip cashSound;
	public string onMoneyGiveChatFile = "PuzzleTest/moneygiven";
	public string notEnoughMoneyFile = "PuzzleTest/notenoughmoney";
	public bool takeAllMoney = true;

	public override void onChat () {
		// The close event is set before the chat opens, so closing this chat leads to the offer.
		DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(offerTakeMoney);
		
		DungeonEnemy.currentEnemyName = npcName;
		DungeonEnemy.currentEnemySprite = _canonicalSprite;
		// COST_VALUE puts the demanded price into the chat text.
		BasicScrollingText.COST_VALUE = "$" + moneyDamanded;
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(npcChatFilename, npcName.ToUpper() + ".CHAT");
	}
	
	public void offerTakeMoney () {
		DungeonGridManager.dungInstance.currentState = GridManager.GameState.TEXT_STATE;
		Invoke("openConfirmWindow", 0.3f);
	}
	
	public void openConfirmWindow () {
		DungeonGridManager.dungInstance.currentState = GridManager.GameState.RUN_STATE;
		DungeonGridManager.dungInstance.confirmWindow.targetObject = gameObject;
		DungeonGridManager.dungInstance.confirmWindow.activateWindow("Give $" + moneyDamanded + "?", "tryToGiveMoney");
	}
	
	public void tryToGiveMoney () {
		DungeonGridManager.dungInstance.playClickSound();

		if (GridManager.instance.money >= moneyDamanded) {
			// With takeAllMoney, the whole balance goes once it covers the demand, e.g. $500
			// against $300 leaves $0; otherwise $200 remains.
			if (takeAllMoney) {
				GridManager.instance.player.changeMoney(-GridManager.instance.money);
			} else {
				GridManager.instance.player.changeMoney(-moneyDamanded);
			}
			GlobalAudio.instance.audio.PlayOneShot(cashSound);
			// Replacing the close event makes the NPC die when the money-given chat closes.
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(die);
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(onMoneyGiveChatFile, npcName.ToUpper() + ".CHAT");
		} else {
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(notEnoughMoneyFile, npcName.ToUpper() + ".CHAT");
		}
	}

	public void confirmWindowPause () {
		DungeonGridManager.dungInstance.confirmWindowPause();
	}
	
	public void confirmWindowUnpause () {
		DungeonGridManager.dungInstance.confirmWindowUnpause();
	}
}

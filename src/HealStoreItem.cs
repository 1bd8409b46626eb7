/*
 * A store item that, bought while in store state, spends its cost to restore one health point and
 * flies a "+1" text toward the health display.
 */
using UnityEngine;

public class HealStoreItem : StoreItem {
	public override string itemID { get { return "instantheal"; } }
	public AudioClip healSound;
	public GameObject healthGainFlyTextPrefab;

	public override void buyItemPressed () {
		if (GridManager.instance.currentState != GridManager.GameState.STORE_STATE) {
			return;
		}

		// Rejections are checked in order: wrong state silently, then not enough money, then full
		// health, and none of them charge the player.
		if (GridManager.instance.money < cost) {
			GridManager.instance.playNothingSound();
			_parentWindow.playNotEnoughMoney();
			return;
		}

		if (DungeonGridManager.dungInstance.health >= DungeonGridManager.dungInstance.maxHealth) {
			GridManager.instance.playNothingSound();
			_parentWindow.playText("You're all full, friend!");
			return;
		}

		GlobalAudio.instance.audio.PlayOneShot(healSound);
		GridManager.instance.money -= cost;
		GridManager.instance.playClickSound();

		DungeonGridManager.dungInstance.health += 1;
		GameObject flyText = Instantiate(healthGainFlyTextPrefab) as GameObject;
		FlyText fly = flyText.GetComponent<FlyText>();
		// The fly text starts at the item's x and y but 0.3 lower on z.
		flyText.transform.position = new Vector3(transform.position.x,
												 transform.position.y,
												 transform.position.z - 0.3f);
		fly.target = DungeonGridManager.dungInstance.healthText.gameObject;
		fly.setText("+1");
	}
}

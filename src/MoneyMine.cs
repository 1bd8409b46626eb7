/*
 * A buried piece that both hurts and pays. The first dig makes it start appearing, and a dig while
 * it is visible finishes it. Finishing costs one health, flashes and shakes the screen, flies a
 * money text to the money display and adds treasureAmount before the node is unsiphoned and faded
 * to empty.
 */
using UnityEngine;

public class MoneyMine : BuriedPiece {
	public GameObject zapPrefab;
	public AudioClip explodeSound;
	public AudioClip cashSound;
	public int damage = 1;
	public int treasureAmount = 60;

	public GameObject moneyGainFlyTextPrefab;

	public override void onDig() {
		if (!_alive) {
			return;
		}

		// Any visibility means the mine was already revealed, so this dig finishes it at once, and
		// a dead mine ignores digs entirely.
		if (alpha > 0f) {
			finishDig();
			return;
		}
		
		// Otherwise the mine is brought forward to z -0.3 and marked as appearing, with its node
		// kept for the later fade.
		z = -0.3f;
		Color startColor = GlobalFuncs.alphaColor(_spriteRender.color, 0f);
		Color endColor = GlobalFuncs.alphaColor(_spriteRender.color, 1f);
		_appearing = true;
		_digNode = GridManager.instance.currentNode(_gridPos) as DungeonComputerNode;
	}

	public override void finishDig () {
		Instantiate(zapPrefab, _spriteRender.transform.position, Quaternion.identity);
		GlobalAudio.instance.audio.PlayOneShot(explodeSound);

		DungeonGridManager.dungInstance.health -= 1;
		Player player = GridManager.instance.player;
		
		DungeonGridManager.dungInstance.flash(0.2f);
		Camera.main.GetComponent<ScreenShake>().bigShake();

		Instantiate(zapPrefab, _spriteRender.transform.position, Quaternion.identity);
		GlobalAudio.instance.audio.PlayOneShot(cashSound);

		GameObject flyText = Instantiate(moneyGainFlyTextPrefab) as GameObject;
		FlyText fly = flyText.GetComponent<FlyText>();
		flyText.transform.position = new Vector3(
			transform.position.x,
			transform.position.y,
			flyText.transform.position.z);
		fly.target = GridManager.instance.moneyText.gameObject;
		fly.setText("+$" + treasureAmount);
		
		// With the default amount, each mine adds $60 to the money total.
		GridManager.instance.money += treasureAmount;
		GridManager.instance.currentNode(_gridPos).unsiphonNode();
		
		alpha = 0f;
		_digNode.playAnim("NodeGlitchToEmpty");
	}
}

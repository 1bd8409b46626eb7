/*
 * Buried treasure that, when dug, plays a zap and a cash sound and sends a "+$amount" fly text
 * toward the money display. It then adds treasureAmount to the grid's money and starts its own
 * death.
 */
using UnityEngine;
 
public class DungeonTreasure : BuriedPiece {
	public int treasureAmount = 50;
	public GameObject zapPrefab;
	public AudioClip cashSound;
	
	public GameObject moneyGainFlyTextPrefab;
	
	public override void finishDig () {
		Instantiate(zapPrefab, _spriteRender.transform.position, Quaternion.identity);
		GlobalAudio.instance.audio.PlayOneShot(cashSound);
		
		GameObject flyText = Instantiate(moneyGainFlyTextPrefab) as GameObject;
		FlyText flyTextScript = flyText.GetComponent<FlyText>();
		flyText.transform.position = new Vector3(transform.position.x, transform.position.y, flyText.transform.position.z);
		flyTextScript.target = GridManager.instance.moneyText.gameObject;
		
		// With the default amount of 50, the text reads "+$50".
		flyTextScript.setText(string.Format("+${0}", treasureAmount));
		GridManager.instance.money += treasureAmount;
		startDeath ();
	}
	
}

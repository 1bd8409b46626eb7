/*
 * A virus that counts down once per host turn end and explodes at zero, costing the player one
 * health or killing a non-player host.
 */
using UnityEngine;

public class VirusTimeBomb : Virus {
	public tk2dTextMesh turnsText;
	public int turnsToExplode = 5;
	
	// Update is called once per frame
	public override void Update () {
		base.Update();
		turnsText.color = GlobalFuncs.alphaColor(turnsText.color, alpha);
		turnsText.Commit();
		turnsText.text = turnsToExplode.ToString();
		turnsText.Commit();
	}
	
	/// <summary>
	/// Always returns false. With turnsToExplode at 5, the bomb explodes on the fifth call and
	/// destroys itself.
	/// </summary>
	public override bool hostEndTurn() {
		turnsToExplode--;
		if(turnsToExplode <= 0) {	
			Instantiate(explosionPrefab, transform.position, Quaternion.identity);
			GlobalAudio.instance.audio.PlayOneShot(explosionSound);
			if(_hostIsPlayer) {
				DungeonGridManager.dungInstance.health--;
				DungeonGridManager.dungInstance.flash(0.2f);
				Camera.main.GetComponent<ScreenShake>().bigShake();
			}
			else {
				_host.die();
			}
			Destroy(gameObject);
		}	
		return false;
	}
}

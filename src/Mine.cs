/*
 * When dug, plays an explosion, takes one health and kills any virus the player carries. It then
 * flashes and shakes the screen, tells the tutorial when one exists, and starts dying.
 */
using UnityEngine;

public class Mine : BuriedPiece {
	public GameObject zapPrefab;
	public AudioClip explodeSound;
	public int damage = 1;
	
	public override void finishDig () {
		Instantiate(zapPrefab, _spriteRender.transform.position, Quaternion.identity);
		GlobalAudio.instance.audio.PlayOneShot(explodeSound);

		DungeonGridManager.dungInstance.health -= 1;
		Player player = GridManager.instance.player;
		if (player.virus != null) {
			player.virus.die();
		}
		
		DungeonGridManager.dungInstance.flash(0.2f);
		Camera.main.GetComponent<ScreenShake>().bigShake();

		if (Tutorial.instance != null) {
			_spriteRender.enabled = false;
			Tutorial.instance.onMine();
		}
		startDeath();
	}
}

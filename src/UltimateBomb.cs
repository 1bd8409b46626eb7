/*
 * Runs a timed board-wide detonation while the match is held in a big-explosion state. A white
 * frame flash fades in and sounds play in sequence. An explosion piece is then placed on each grid
 * cell not covered by an error window, and the bezels crack. The flash fades out, more explosions
 * start, and the earlier state is restored.
 */
using UnityEngine;
using System.Collections;

public class UltimateBomb : MatchFragTile
{
	public GameObject frameWhiteFlashPrefab;
	
	public AudioClip ringingSound;
	public AudioClip crackSound;
	public AudioClip breakSound;
	public AudioClip explosionSound;
	
	public float flashBeginTime = 1.0f;
	public float flashEndTime = 0.2f;
	
	public float timeBetweenExplosions = 0.1f;
	public float extraExplosionTime = 2.0f;
	
	public override void doExplosion(){
		StartCoroutine(doHugeExplosion());
	}
	
	protected IEnumerator doHugeExplosion()
	{
		// The prior state is saved so the last line can restore it once the whole sequence,
		// including every yield, has finished.
		MatchManager.GameState lastState = MatchManager.instance.currentState;
		MatchManager.instance.currentState = MatchManager.GameState.BIG_EXPLOSION_STATE;
		
		GlobalAudio.instance.audio.PlayOneShot(ringingSound);
		
		GameObject flashObj = Instantiate(frameWhiteFlashPrefab) as GameObject;
		Renderer flashRenderer = flashObj.renderer;
		
		float t = flashBeginTime;
		while (t > 0) {
			yield return 0;
			t -= Time.deltaTime;
			if (t <= 0) t = 0;
			
			// Alpha rises linearly to 1 because t is clamped at 0; with flashBeginTime 1.0 and t
			// at 0.25, alpha is 0.75.
			float alpha = (flashBeginTime - t) / flashBeginTime;
			flashRenderer.material.color = new Color(flashRenderer.material.color.r, flashRenderer.material.color.g, flashRenderer.material.color.b, alpha);
		}
		
		GlobalAudio.instance.audio.PlayOneShot(crackSound, 3.0f);
		yield return new WaitForSeconds(0.8f);
		GlobalAudio.instance.audio.PlayOneShot(breakSound, 3.0f);
		yield return new WaitForSeconds(0.62f);
		
		for (int i = 0; i < MatchManager.instance.gridWidth; ++i){
			for (int j = 0; j < MatchManager.instance.gridHeight; ++j){
				Vector2 point = new Vector2(i, j);
				if (!MatchManager.instance.inGrid(point)) continue;
				
				// Cells that overlap an Error-layer collider are skipped, and the physics check
				// runs only while error windows exist.
				if (ErrorWindow.numErrorWindows != 0 && Physics2D.OverlapPoint(MatchManager.instance.toWorldCoord(point), LayerMask.GetMask("Error"))) {
					continue;
				}
				
				// Grid indices are mapped to actual coordinates before being assigned to the
				// piece.
				Vector2 actualPoint = MatchManager.instance.toActualCoord(point);
				GameObject explosionObj = Instantiate(explosionPrefab) as GameObject;
				explosionObj.transform.parent = MatchManager.instance.transform;
				explosionObj.transform.localScale = Vector3.one;
				MatchPiece explosion = explosionObj.GetComponent<MatchPiece>();
				explosion.x = actualPoint.x;
				explosion.y = actualPoint.y;
				explosion.init();
				
				MatchManager.instance.addToCurrentGrid(explosion);
			}
		}
		
		GameObject[] bezels = GameObject.FindGameObjectsWithTag("Bezel");
		foreach (GameObject bezel in bezels) bezel.GetComponent<Bezel>().crackBezel();
		PersistentHubManager.instance.hasCrackedBezel = true;
		
		GlobalAudio.instance.audio.PlayOneShot(explosionSound);
		Camera.main.GetComponent<ScreenShake>().hugeFrameShake();
		
		die();
		
		t = flashEndTime;
		while (t > 0) {
			yield return 0;
			t -= Time.deltaTime;
			if (t <= 0) t = 0;
			
			// Alpha falls from 1 to 0; with flashEndTime 0.2 and t at 0.05, alpha is 0.25.
			float alpha = t / flashEndTime;
			flashRenderer.material.color = new Color(flashRenderer.material.color.r, flashRenderer.material.color.g, flashRenderer.material.color.b, alpha);
		}
		
		MatchManager.instance.startSomeExplosions(extraExplosionTime, timeBetweenExplosions);
		
		MatchManager.instance.currentState = lastState;
	}
}

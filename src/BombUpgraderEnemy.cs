/*
 * On its first sneak-attack turn, the enemy upgrades every Frag tile. After a 0.5 s pause, a
 * coroutine walks the grid column by column and replaces each Frag with a bigBombTilePrefab piece,
 * with a zap effect and a sound, waiting zapTime between replacements. When the walk is done it
 * ends the turn and, if anything was upgraded and onReplaceTextFile is set, shows that chat unless
 * it was already seen. Later sneak-attack turns use the base behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BombUpgraderEnemy : MatchEnemy {

	protected bool _performingSneakAttack = false;

	public GameObject tileZapPrefab;
	public AudioClip trashSound;
	
	public GameObject bigBombTilePrefab;
	public float zapTime = 0.3f;
	
	public string onReplaceTextFile;
	
	public override void beginSneakAttackTurn() {
		
		if (!_doneSneakAttack) {
			beginTurn();
			
			_performingSneakAttack = true;
			_doneSneakAttack = true;
			
			StartCoroutine(zapInNewBombs());
		} else {
			base.beginSneakAttackTurn();
		}
		
	}
	
	/// <summary>
	/// The yields spread the scan over several frames, and the turn stays open until the loop
	/// completes. Example: three Frag tiles with zapTime 0.3 take 0.5 + 3 × 0.3 = 1.4 s.
	/// </summary>
	protected IEnumerator zapInNewBombs() {
		
		yield return new WaitForSeconds(0.5f);
		
		int tilesUpgraded = 0;
		
		for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
			for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
				MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
				if (tile != null && tile.matchType == MatchTile.MatchType.Frag) {
					
					tilesUpgraded++;
					
					tile.die();
					
					GameObject newTile = Instantiate(bigBombTilePrefab) as GameObject;
					newTile.transform.parent = MatchManager.instance.transform;
					newTile.transform.localScale = Vector3.one;
					MatchPiece newTilePiece = newTile.GetComponent<MatchPiece>();
					
					// The new piece gets world coordinates from toActualCoord rather than copying
					// the old tile's x and y.
					Vector2 actualReplacePoint = MatchManager.instance.toActualCoord(new Vector2(x,y));
					newTilePiece.x = actualReplacePoint.x;
					newTilePiece.y = actualReplacePoint.y;
					newTilePiece.init();
					
					MatchManager.instance.addToCurrentGrid(newTilePiece);
					
					GameObject zap = Instantiate(tileZapPrefab,newTilePiece.transform.position - Vector3.forward,Quaternion.identity) as GameObject;
					zap.transform.parent = MatchManager.instance.transform;

					audio.PlayOneShot(trashSound);

					yield return new WaitForSeconds(zapTime);
					
				}
			}
		}
		
		endTurn();
		_performingSneakAttack = false;
		
		// A turn with zero upgrades ends without any chat.
		if (tilesUpgraded > 0 && onReplaceTextFile != string.Empty && onReplaceTextFile != null) {
			// Post a chat unless we've chatted this enemy before...
			chatIfNotSeen(onReplaceTextFile,_name.ToUpper() + ".CHAT");
		}
		
	}
	
}

/*
 * Implements a tile that lights when any grid point in allDirs around it holds a tile of type Ice,
 * and later becomes a flame piece. performTurn lights the tile and starts a litTime countdown that
 * runs in Update, while isTurnReady holds the turn. The next performTurn spawns the flame piece at
 * the same x and y and kills this tile.
 */
using UnityEngine;

public class MatchTrashTile : MatchTile {
	
	public GameObject flamePrefab;
	
	protected bool _lit = false;
	protected float _litCounter = 0.0f;
	public AudioClip litSound;
	public float litTime = 0.3f;
	
	override public bool isFire() {
		return _lit;
	}
	
	public override bool isTurnReady() {
		// Turns wait until a lit tile's countdown reaches zero.
		return base.isTurnReady() && (!_lit || _litCounter <= 0.0f);
	}
	
	public override void performTurn () {
		if (_lit && _litCounter <= 0.0f) {
			GameObject flameObj = Instantiate(flamePrefab) as GameObject;
			flameObj.transform.parent = MatchManager.instance.transform;
			flameObj.transform.localScale = Vector3.one;
			MatchPiece flamePiece = flameObj.GetComponent<MatchPiece>();
			flamePiece.x = x;
			flamePiece.y = y;
			flamePiece.init();
			
			die();
		} else if (!_lit) {
			bool gonnaLight = false;
			foreach (MatchPiece.Dir dir in allDirs) {
				Vector2 dirPoint = pointFromDir(_gridPos, dir);
				if (!MatchManager.instance.inGrid(dirPoint)) {
					continue;
				}
				foreach (MatchPiece piece in MatchManager.instance.currentGridInhabitants(dirPoint)) {
					if (piece is MatchTile && (piece as MatchTile).matchType == MatchType.Ice) {
						gonnaLight = true;
					}
				}
			}
			if (gonnaLight) {
				_litCounter = litTime;
				_lit = true;
				GlobalAudio.instance.audio.PlayOneShot(litSound);
			}
		}
	}
	public override void updateColor() {
		if (_lit) {
			_spriteRender.color = Color.Lerp(_spriteRender.color, new Color32(255, 80, 179, 255), Time.deltaTime * 2.0f);
		} else {
			base.updateColor();
		}
	}
	
	public override void Update() {
		base.Update();
		if (_lit) {
			if (_litCounter > 0.0f) {
				_litCounter -= Time.deltaTime;
			}
		} else {
			// Unlit trash is set back to white each frame, after base.Update has applied its
			// colour.
			_spriteRender.color = Color.white;
		}
	}
}

/*
 * Implements a tile with a close button that can be closed instead of matched, with special
 * handling when it overlaps objects on the Error layer. init repeats MatchTile's setup without
 * calling it, so the close button's renderer is never chosen as the tile sprite. Update enables
 * the button only while the player can move in RUN_STATE, snaps it onto an overlapping error
 * window and plays a sound. closeButtonPressed uses the same position test to decide whether a
 * press also closes that window.
 */
using UnityEngine;

public class MatchWindowTile : MatchTile {

	public GameObject closeButton;
	
	public AudioClip snapSound;
	protected bool _snapSoundLastFrame = false;
	
	public override void init() {
		_type = TILE_TYPE;
		_spriteRender = renderer as SpriteRenderer;
		if (_spriteRender == null) {
			// The last child SpriteRenderer found that is not the close button becomes the tile
			// sprite.
			foreach (SpriteRenderer spriteRenderer in transform.GetComponentsInChildren<SpriteRenderer>()) {
				if (spriteRenderer.gameObject == closeButton) {
					continue;
				}
				_spriteRender = spriteRenderer;
			}
			if (_spriteRender != null) {
				_spriteIsChild = true;
			}
		}
		_gridPos = MatchManager.instance.toGridCoord(x, y);
		_nextPoint = _gridPos;
		MatchManager.instance.addPiece(this);
		
		_oldScale = transform.localScale;
		
		if (shouldShowClickMe()) {
			activateClickMe();
		}
		
		_normalSprite = _spriteRender.sprite;
	}
	
	public override void die() {
		base.die();
		closeButton.renderer.enabled = false;
	}
	
	public void closeButtonPressed() {
		if (!MatchManager.instance.playerCanMove || MatchManager.instance.currentState != MatchManager.GameState.RUN_STATE) {
			return;
		}
		// Over an error window, a press only counts when the button lies in the window's local
		// bands y 1.25 to 3.5 and |x| 6.25 to 7.75. For example, local (7, 2) destroys the window
		// and closes the tile, while (3, 2) plays the nothing sound.
		if (ErrorWindow.numErrorWindows > 0 && Physics2D.OverlapPoint(transform.position, LayerMask.GetMask(new string[]{"Error"}))) {
			
			Collider2D col = Physics2D.OverlapPoint(closeButton.transform.position, LayerMask.GetMask(new string[]{"Error"}));
			if (col != null) {
				ErrorWindow w = col.GetComponent<ErrorWindow>();
				
				closeButton.transform.position = new Vector3(closeButton.transform.position.x, closeButton.transform.position.y, w.transform.position.z - 0.1f);
				
				float height = w.transform.InverseTransformPoint(closeButton.transform.position).y;
				float dist = w.transform.InverseTransformPoint(closeButton.transform.position).x;
				if (height >= 1.25f && height <= 3.5f && ((dist >= 6.25f && dist <= 7.75f) || (dist <= -6.25f && dist >= -7.75f))) {
					Destroy(w.gameObject);
					die();
					_spriteRender.enabled = false;
					MatchManager.instance.startEnemyTurn();
					MatchManager.instance.playClickSound();
				} else {
					MatchManager.instance.playNothingSound();
				}
			} else {
				die();
				_spriteRender.enabled = false;
				MatchManager.instance.startEnemyTurn();
				MatchManager.instance.playClickSound();
			}
		} else {
			// Closing hides the tile at once and hands the turn to the enemy.
			die();
			_spriteRender.enabled = false;
			MatchManager.instance.startEnemyTurn();
			MatchManager.instance.playClickSound();
		}
	}
	
	public override void Update() {
		if (!MatchManager.instance.playerCanMove || MatchManager.instance.currentState != MatchManager.GameState.RUN_STATE) {
			closeButton.GetComponent<SelranexButton>().enabled = false;
		} else {
			closeButton.GetComponent<SelranexButton>().enabled = true;
		}
		// Snapping is skipped while this tile is dragged or pushed by another tile's drag.
		if (ErrorWindow.numErrorWindows > 0 && !_tileHeld && !_tileMovedByOtherTile && Physics2D.OverlapPoint(transform.position, LayerMask.GetMask(new string[]{"Error"}))) {
			Collider2D col = Physics2D.OverlapPoint(closeButton.transform.position, LayerMask.GetMask(new string[]{"Error"}));
			if (col != null) {
				ErrorWindow w = col.GetComponent<ErrorWindow>();

				closeButton.transform.position = new Vector3(closeButton.transform.position.x, closeButton.transform.position.y, w.transform.position.z - 0.1f);
				
				float height = w.transform.InverseTransformPoint(closeButton.transform.position).y;
				float dist = w.transform.InverseTransformPoint(closeButton.transform.position).x;
				
				// Only in grid column 5 is the button pinned to the window's local point (±7.0625,
				// 2.8125).
				if (_gridPos.x == 5) {
					if (height >= 1.25f && height <= 3.5f && dist >= 6.25f && dist <= 7.75f) {
						closeButton.transform.position = new Vector3(w.transform.TransformPoint(7.0625f, 0.0f, 0.0f).x, w.transform.TransformPoint(new Vector3(0.0f, 2.8125f, 0.0f)).y, closeButton.transform.position.z);
					}
					if (height >= 1.25f && height <= 3.5f && dist <= -6.25f && dist >= -7.75f) {
						closeButton.transform.position = new Vector3(w.transform.TransformPoint(-7.0625f, 0.0f, 0.0f).x, w.transform.TransformPoint(new Vector3(0.0f, 2.8125f, 0.0f)).y, closeButton.transform.position.z);
					}
				}
				
				// The snap sound plays once per stretch of overlap; leaving the overlap resets the
				// flag.
				if (!_snapSoundLastFrame) {
					GlobalAudio.instance.audio.PlayOneShot(snapSound);
					_snapSoundLastFrame = true;
				}
			} else {
				closeButton.transform.localPosition = new Vector3(0, 0, -0.1f);
				
				_snapSoundLastFrame = false;
			}
		} else {
			closeButton.transform.localPosition = new Vector3(0, 0, -0.1f);
			
			_snapSoundLastFrame = false;
		}
		base.Update();
	}
}

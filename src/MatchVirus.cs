/*
 * Implements a virus piece that places itself on a random grid cell holding no protective-barrier
 * piece and, when killed, shakes for dyingTime before exploding. init scans every cell, picks one
 * of the qualifying cells at random and registers the virus with the current grid. die starts the
 * shake countdown, during which isFire reports true. When the countdown ends, Update removes the
 * piece, notifies MatchManager.virusDestroyed and spawns the explosion.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchVirus : MatchPiece {
	
	protected bool _dying = false;
	protected float _dyingCounter = 0.0f;
	protected Vector3 _shakeCenter;
	public float dyingTime = 1.0f;
	
	public AudioClip rumbleSound;
	public AudioClip explodeSound;
	
	public GameObject explosionPrefab;
	
	public override void init() {
		_type = VIRUS_TYPE;
		base.init();
		
		
		List<Vector2> emptyPoints = new List<Vector2>();
		for (int j = 0; j < MatchManager.instance.gridWidth; j++) {
			for (int k = 0; k < MatchManager.instance.gridHeight; k++) {
				bool isEmptyPoint = true;
				foreach (MatchPiece tile in MatchManager.instance.currentGridInhabitants(new Vector2(j, k))) {
					if (tile.hasType(PROTECTIVE_BARRIER_TYPE)) {
						isEmptyPoint = false;
						break;
					}
				}
				
				if (isEmptyPoint) {
					emptyPoints.Add(new Vector2(j, k));
				}
			}
		}
		Vector2 tmpPos = emptyPoints.getRandom();
   		_gridPos = tmpPos;
		_nextPoint = tmpPos;
		Vector2 actualTmpPos = MatchManager.instance.toActualCoord(tmpPos);
		x = actualTmpPos.x;
		y = actualTmpPos.y;
		MatchManager.instance.addToCurrentGrid(this);
	}
	
	override public bool isFire() {
		return _dying;
	}
	
	public override void die() {
		if (_alive) {
			_alive = false;
			audio.PlayOneShot(rumbleSound);
			
			_dying = true;
			_dyingCounter = dyingTime;
			
			_shakeCenter = transform.localPosition;
		}
	}
	
	public override void Update() {
		if (_dying) {
			_dyingCounter -= Time.deltaTime;
			
			float shakeAmount = 0.1f;
			
			// Each frame picks a fresh random offset of up to ±0.1 from the saved centre, so the
			// shake never drifts.
			transform.localPosition = _shakeCenter + Random.Range(-shakeAmount, shakeAmount) * Vector3.right + Random.Range(-shakeAmount, shakeAmount) * Vector3.up;
			
			if (_dyingCounter <= 0.0f) {
				_dying = false;
				MatchManager.instance.removeFromGame(this);
				MatchManager.instance.virusDestroyed(this);
				Instantiate(explosionPrefab, transform.position, Quaternion.identity);
				
				GlobalAudio.instance.audio.PlayOneShot(explodeSound);
			}
		}
	}
}

/*
 * A clickable tile that scans its four orthogonal neighbours clockwise from UP, with one pause per
 * scanned cell. The click is accepted only while the manager is unlocked and no tiles are moving,
 * and it locks the manager for the whole scan. Each in-grid neighbour gets a sound and a noise
 * effect, node clues there are activated and garbage tiles there die. Afterwards the tile hides
 * its sprite, unlocks the manager, starts the enemy turn and dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MatchRamTile: MatchTile {

	public AudioClip scanSound;
	public float scanTime = 0.5f;
	public GameObject fadingNoisePrefab;
	public GameObject explosionPrefab;

	/// <summary>
	/// True from click until the coroutine ends; it blocks repeated clicks and keeps isTurnReady
	/// false.
	/// </summary>
	protected bool _scanning = false;

	public override void tileClicked()
	{
		if ( MatchManager.instance.locked || MatchManager.instance.movingTiles || _scanning )
		{
			return;
		}

		MatchManager.instance.locked = true;
		_scanning = true;
		StartCoroutine( performScan() );
	}

	public override bool isTurnReady()
	{
		return base.isTurnReady() && !_scanning;
	}

	// Convenience function for clockwise scanning
	protected Dir nextDir( Dir dir )
	{
		switch ( dir )
		{
		case Dir.UP :
			return Dir.RIGHT;

		case Dir.RIGHT :
			return Dir.DOWN;

		case Dir.DOWN :
			return Dir.LEFT;

		case Dir.LEFT :
			return Dir.UP;

		default :
			return Dir.UP;
		}
	}

	protected IEnumerator performScan()
	{
		Dir currentDir = Dir.UP;
		int scanIndex = 0;

		while ( scanIndex < 4 )
		{
			Vector2 scanPoint = pointFromDir( _gridPos, currentDir );

			// Off-grid neighbours are skipped without sound or wait, so a corner tile scans only
			// two cells and finishes sooner.
			if ( !MatchManager.instance.inGrid( scanPoint ) )
			{
				currentDir = nextDir( currentDir );
				++scanIndex;
				continue;
			}

			// Scan with sound effect
			this.audio.PlayOneShot( scanSound );

			// Spawn object
			GameObject scanObj = (GameObject)Instantiate( fadingNoisePrefab );
			scanObj.transform.parent = MatchManager.instance.transform;
			scanObj.transform.localScale = Vector3.one * 3;
			Vector2 actualScanPoint = MatchManager.instance.toActualCoord( scanPoint );
			scanObj.transform.localPosition = new Vector3( actualScanPoint.x, actualScanPoint.y, fadingNoisePrefab.transform.localPosition.z );

			foreach ( MatchPiece piece in MatchManager.instance.currentGridInhabitants( scanPoint ) )
			{
				if ( piece.hasType( NODE_TYPE ) )
				{
					( piece as MatchComputerNode ).activateClue();
					( piece as MatchComputerNode ).updateClueText();
				}

				// Only garbage tiles die; other tiles in the scanned cell are left alone.
				if ( piece.hasType( TILE_TYPE ) && (piece as MatchTile).matchType == MatchTile.MatchType.Garbage )
				{
					piece.die();
				}
			}

			currentDir = nextDir( currentDir );
			// One wait per scanned cell, e.g. four in-grid neighbours at 0.5 s make 2 s before the
			// explosion, plus 0.5 s more after it.
			yield return new WaitForSeconds( scanTime );
			++scanIndex;
		}

		// Spawn object
		GameObject explosionObj = (GameObject)Instantiate( explosionPrefab );
		explosionObj.transform.parent = MatchManager.instance.transform;
		explosionObj.transform.localScale = Vector3.one;
		explosionObj.transform.localPosition = new Vector3( this.x, this.y, explosionObj.transform.localPosition.z );

		_spriteRender.enabled = false;
		yield return new WaitForSeconds( scanTime );

		// Flags are cleared and the manager unlocked before the enemy turn starts and the tile
		// dies.
		_scanning = false;
		MatchManager.instance.locked = false;
		MatchManager.instance.startEnemyTurn();
		this.die();
	}
}

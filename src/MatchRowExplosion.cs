/*
 * Sweeps one grid row with explosions. init plays a sound and finds its own row. It spawns an
 * explosion piece at each cell in that row that holds no non-flammable piece, and initialises each
 * one. It then destroys itself.
 */
using UnityEngine;


public class MatchRowExplosion: MatchPiece {

	public GameObject explosionPrefab;
	public AudioClip explosionSound;

	/// <summary>
	/// Replaces init without calling the base, so this piece never registers with the manager.
	/// </summary>
	public override void init()
	{
		GlobalAudio.instance.audio.PlayOneShot( explosionSound );

		_gridPos = MatchManager.instance.toGridCoord( x, y );
		int row = (int)_gridPos.y;
		for ( int i = 0; i < MatchManager.instance.gridWidth; ++i )
		{
			Vector2 point = new Vector2( i, row );
			
			bool isProtected = false;
			// Any inhabitant carrying the non-flammable bit protects the cell, whether alive or
			// not.
			foreach ( MatchPiece piece in MatchManager.instance.currentGridInhabitants( point ) )
			{
				if ( piece.hasType( NON_FLAMMABLE_TYPE ) )
				{
					isProtected = true;
				}
			}
			
			if ( isProtected )
			{
				continue;
			}
			
			Vector2 actualPoint = MatchManager.instance.toActualCoord( point );
			
			// Spawn object
			GameObject explosionObj = (GameObject)Instantiate( explosionPrefab );
			explosionObj.transform.parent = MatchManager.instance.transform;
			explosionObj.transform.localScale = Vector3.one;
			MatchPiece piec = explosionObj.GetComponent<MatchPiece>();
			piec.x = actualPoint.x;
			piec.y = actualPoint.y;

			// Called after positioning, so the spawned piece's init reads its cell from the new
			// position.
			piec.init(); 
		}

		Destroy( this.gameObject );
	}
}

/*
 * Each step picks one random grid tile that is not Garbage and replaces it with a fresh piece from
 * spamTilePrefab at the same x and y, with a sound and a zap effect. If no such tile exists, the
 * turn ends at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnnoyingSpamSpawner : MatchEnemy {

	public GameObject zapPrefab;
	
	public GameObject spamTilePrefab;
	public AudioClip spawnSpamSound;
	
	protected override void takeStep() {
		
		// Find all non-garbage tiles
		List<MatchTile> possibleTiles = new List<MatchTile>();
		
		for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
			for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
				MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
				if (tile != null && tile.matchType != MatchTile.MatchType.Garbage)
					possibleTiles.Add(tile);
			}
		}
		
		if (possibleTiles.Count == 0) {
			endTurn();
			return;
		}
		
		// Replace a random tile
		audio.PlayOneShot(spawnSpamSound);
		
		MatchTile oldTile = GlobalFuncs.getRandom(possibleTiles);
		GameObject g = Instantiate(spamTilePrefab) as GameObject;
		g.transform.parent = MatchManager.instance.transform;
		g.transform.localScale = Vector3.one;
		MatchPiece piece = g.GetComponent<MatchPiece>();
		piece.x = oldTile.x;
		piece.y = oldTile.y;
		piece.init();
		
		MatchManager.instance.addToCurrentGrid(piece);

		Instantiate(zapPrefab,oldTile.transform.position - Vector3.forward,Quaternion.identity);

		oldTile.die();

		// The turn is not ended here; the grid is marked unsettled with _endTurnOnSettle set, so
		// ending is left to the base class's settle handling.
		_gridSettled = false;
		_endTurnOnSettle = true;
	}

}

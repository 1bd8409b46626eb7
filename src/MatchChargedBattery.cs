/*
 * Tile whose activation only calls dieByMatch and skips the base activateTile.
 */
using UnityEngine;

public class MatchChargedBattery : MatchTile {
	public override void activateTile(){
		dieByMatch();
	}
}

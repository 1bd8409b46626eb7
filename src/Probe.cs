using UnityEngine;

/// <summary>
/// The piece a probe program drops on the player's cell, and the stakeout mission lays out; its type
/// is what keeps a second probe off the same cell.
/// </summary>
public class Probe : GridPiece {
	public override void initType () {
		_type = GridPiece.PROBE_TYPE;
	}
}

/*
 * Grid piece that sets the wall type bit before the base class registers it.
 */
using UnityEngine;

public class Firewall : GridPiece {
	public override void Start() {
		_type = WALL_TYPE;
		base.Start();
	}
}

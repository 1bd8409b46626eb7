using UnityEngine;

/// <summary>
/// A node holding treasure data. Siphoning it, as the siphon program does, takes the treasure
/// hidden on it and reports each one found to the mission.
/// </summary>
public class TreasureComputerNode : ComputerNode {
	/// <summary>
	/// Treasure already in view was taken before, so only hidden treasure counts.
	/// </summary>
	public override void siphonNode() {
		base.siphonNode();
		foreach(GridPiece piece in GridManager.instance.currentGridInhabitants(_gridPos)) {
			if(piece.hasType(TREASURE_TYPE) && !piece.isVisible) {
				(piece as Treasure).appear(true);
				GridManager.instance.mission.treasureFound();
			}
		}
	}
}

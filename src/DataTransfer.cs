using UnityEngine;

/// <summary>
/// The data packet a node sends toward each neighbour when it is first explored
/// (DungeonComputerNode and SquidNode's dataTransferPrefab). It flies halfway and is gone there.
/// </summary>
public class DataTransfer : MonoBehaviour {

	/// <summary>
	/// Sent by the packet's tween when it reaches the halfway point.
	/// </summary>
	public void midTransfer() {
		Destroy(gameObject);
	}
}

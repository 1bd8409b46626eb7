/*
 * A NetworkNode subclass that adds nothing beyond an empty constructor.
 */
using UnityEngine;

public class NetworkTreasureNode : NetworkNode {
	public NetworkTreasureNode()
	{
	}
}

/*
 * A base network generator that forwards node generation and spawning to the Mission;
 * generateNodes stores the mission that spawnNodes later uses.
 */
using UnityEngine;

public class CustomNetworkGenerator : MonoBehaviour {
	protected Mission _mission;
	
	public virtual void spawnNodes(ComputerNode[,] _nodeMap) {
		_mission.spawnNodes(_nodeMap);
	}
	
	public virtual void generateNodes(ComputerNode[,] _nodeMap, Mission ourMission) {
		_mission = ourMission;
		_mission.generateNodes(_nodeMap);
	}
}

/*
 * A base object generator: each of its four steps stores the given Mission and passes the node map
 * to the matching Mission method. Subclasses can replace any one step while the others keep the
 * mission's behaviour.
 */
using UnityEngine;

public class CustomObjectGenerator : MonoBehaviour {
	protected Mission _mission;
	
	public virtual void generateObjects(ComputerNode[,] _nodeMap, Mission ourMission) {
		_mission = ourMission;
		_mission.generateObjects(_nodeMap);
	}
	
	public virtual void generatePlayerAndExit(ComputerNode[,] _nodeMap, Mission ourMission) {
		_mission = ourMission;
		_mission.generatePlayerAndExit(_nodeMap);
	}
	
	public virtual void generateEnemies(ComputerNode[,] _nodeMap, Mission ourMission) {
		_mission = ourMission;
		_mission.generateEnemies(_nodeMap);
	}
	
	public virtual void generateBuriedObjects(ComputerNode[,] _nodeMap, Mission ourMission) {
		_mission = ourMission;
		_mission.generateBuriedObjects(_nodeMap);
	}
}

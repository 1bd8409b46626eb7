using UnityEngine;

/// <summary>
/// Sits on the hub object. Gives back the prefab of a pursuing enemy by the enemyID it was saved
/// under, so a run restored from the save gets its followers again.
/// </summary>
public class FollowingEnemyLookup : MonoBehaviour {
	
	/// <summary>
	/// Every enemy that can follow the player; each is found by its DungeonEnemy.enemyID.
	/// </summary>
	public GameObject[] followingEnemyPrefabs;
	
	/// <summary>
	/// Null when no prefab has that enemyID.
	/// </summary>
	public GameObject getFollowingEnemy(string enemyName) {
		foreach (GameObject prefab in followingEnemyPrefabs) {
			if (prefab.GetComponent<DungeonEnemy>().enemyID == enemyName) {
				return prefab;
			}
		}
		return null;
	}
}

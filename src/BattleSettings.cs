/*
 * Plain data for one battle, with a default grid of 7 by 6.
 */
using UnityEngine;

public class BattleSettings {

	public GameObject[] enemyPrefabs;

	public int gridWidth = 7;
	public int gridHeight = 6;
	
	public bool enemySneakAttack = false;
	public string onDefeatedFunction;
	
	public string firstEnemyName;

}

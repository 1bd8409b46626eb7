/*
 * Holds the settings for one generated level: enemy prefabs, grid size, item counts and sparsity.
 */
using UnityEngine;

public class LevelGenerationSettings {
    public GameObject firstEnemyPrefab;
    public GameObject secondEnemyPrefab;
    public bool usesSecondEnemy;
    public int gridWidth;
    public int gridHeight;
    public int numClues;
    public int numMoney;
    public int numTreasure;
    public float sparsity;

    public LevelGenerationSettings() {

    }
}

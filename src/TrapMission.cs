/*
 * Sets up a trap mission level by choosing enemy types, grid size, clue and money pickup counts,
 * and starting money. Past level 6 there is a one-in-four chance of a two-enemy level drawn from
 * all four enemy types. Otherwise one enemy is drawn from three types and sets the layout, and the
 * starting money is then derived from the grid area.
 */
using UnityEngine;

public class TrapMission : FragMission
{
    public override void prepareLevel ()
    {
        if(GridManager.levelNum > 6 && Random.value <= 0.25f)
        {
            // Integer Random.Range excludes its maximum, so this gives 95 to 110 money in steps of
            // 5, a width of 3 to 6 and a height of 4 to 5.
            GridManager.instance.money = Random.Range(19, 23) * 5;
            GridManager.instance.gridWidth = Random.Range(3, 7);
            GridManager.instance.gridHeight = Random.Range(4, 6);
            _numClues = Random.Range(1, 4);
            _numMoney = Random.Range(4, 6);
            _firstEnemyPrefab = GlobalFuncs.getRandom<GameObject>(new GameObject[]{stationaryEnemyPrefab, aggresiveEnemyPrefab,
                clockwiseEnemyPrefab, randomEnemyPrefab});
            _secondEnemyPrefab = GlobalFuncs.getRandom<GameObject>(new GameObject[]{stationaryEnemyPrefab, aggresiveEnemyPrefab,
                clockwiseEnemyPrefab, randomEnemyPrefab});
            _usesSecondEnemy = true;
        }
        else
        {
            _firstEnemyPrefab = GlobalFuncs.getRandom<GameObject>(new GameObject[]{aggresiveEnemyPrefab,
                clockwiseEnemyPrefab, randomEnemyPrefab});
            
            if(_firstEnemyPrefab == aggresiveEnemyPrefab)
            {
                GridManager.instance.money = Random.Range(12, 19) * 5;
                GridManager.instance.gridWidth = 3;
                GridManager.instance.gridHeight = Random.Range(3, 5);
                _numMoney = Random.Range(1, 3);
            }
            else if(_firstEnemyPrefab == randomEnemyPrefab)
            {
                GridManager.instance.money = Random.Range(19, 23) * 5;
                GridManager.instance.gridWidth = Random.Range(4, 7);
                GridManager.instance.gridHeight = Random.Range(4, 6);
                _numClues = Random.Range(2, 4);
                _numMoney = Random.Range(0, 3);
            }
            else if(_firstEnemyPrefab == clockwiseEnemyPrefab)
            {
                GridManager.instance.money = Random.Range(19, 23) * 5;
                GridManager.instance.gridWidth = Random.Range(3, 7);
                GridManager.instance.gridHeight = Random.Range(4, 6);
                _numClues = Random.Range(1, 4);
                _numMoney = Random.Range(1, 3);
            }
            else if(_firstEnemyPrefab == stationaryEnemyPrefab)
            {
                GridManager.instance.money = Random.Range(21, 25) * 5;
                _numClues = Random.Range(3, 5);
                GridManager.instance.gridWidth = 6;
                GridManager.instance.gridHeight = 5;
            }
            
            GridManager.instance.money = Random.Range(25, 27) * 5;
            
            // The final money scales with the grid area, which grows by half when a second enemy
            // is used. A 5 by 5 grid gives 25 cells and 125 money. An area under 24, such as 3 by
            // 4, is raised to 24 to 26, which gives 120 to 130.
            float area = GridManager.instance.gridWidth * GridManager.instance.gridHeight;
            if(_usesSecondEnemy)
            {
                area *= 1.5f;
            }
            if(area < 24)
            {
                area = Random.Range(24, 27);
            }
            GridManager.instance.money = Mathf.FloorToInt(area) * 5;
        }
        
        // Sparsity is set to the same value on both paths.
        _sparsity = .4f;
    }
}

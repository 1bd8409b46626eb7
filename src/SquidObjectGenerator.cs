/*
 * Generates a squid level layout. The player goes on a random cell of a randomly chosen border
 * side, the squid enemy goes on the opposite side, and an optional second squid goes on one of the
 * two remaining sides. A money mine is buried under every cell. generatePlayerAndExit stores the
 * chosen side and player cell in fields that generateEnemies reads, so it has to run first.
 */
using UnityEngine;

public class SquidObjectGenerator : CustomObjectGenerator {

    public GameObject squidEnemyPrefab;
    public GameObject secondSquidEnemyPrefab = null;
    public GameObject moneyMinePrefab;

    protected Vector2 _playerGridPos;
    /// <summary>
    /// Set by generatePlayerAndExit; generateEnemies picks both squid positions from it.
    /// </summary>
    GridPiece.Dir _playerSide;
    int _gridWidth;
    int _gridHeight;

    public override void generatePlayerAndExit(ComputerNode[,] _nodeMap, Mission ourMission) {
        //also sets up some stuff for the rest of the generator
        _mission = ourMission;
        _gridWidth = GridManager.instance.gridWidth;
        _gridHeight = GridManager.instance.gridHeight;

        _playerGridPos = Vector2.zero;
        // One of the four sides is picked by getRandom, and the player then lands on a random cell
        // along that edge.
        _playerSide = GlobalFuncs.getRandom<GridPiece.Dir>(new GridPiece.Dir[] { GridPiece.Dir.UP, GridPiece.Dir.RIGHT, GridPiece.Dir.DOWN, GridPiece.Dir.LEFT });
        if(_playerSide == GridPiece.Dir.UP) {
            // With int arguments, Random.Range excludes the max, so x spans 0..width-1 along the
            // top row.
            _playerGridPos = new Vector2(Random.Range(0, _gridWidth), _gridHeight - 1);
        } else if(_playerSide == GridPiece.Dir.RIGHT) {
            _playerGridPos = new Vector2(_gridWidth - 1, Random.Range(0, _gridHeight));
        } else if(_playerSide == GridPiece.Dir.DOWN) {
            _playerGridPos = new Vector2(Random.Range(0, _gridWidth), 0);
        } else if(_playerSide == GridPiece.Dir.LEFT) {
            _playerGridPos = new Vector2(0, Random.Range(0, _gridHeight));
        }

        GridPiece player = null;
        Vector2 actPlayerPos = GridManager.instance.toActualCoord(_playerGridPos);
        // With no player yet, a new one is instantiated. A preloaded player is instead moved to
        // the new cell, has its grid position, last position and nextPoint reset to that cell, is
        // added via addPiece and is then reactivated.
        if(GridManager.instance.player == null) {
            GameObject playerObj = (GameObject)GameObject.Instantiate(_mission.playerPrefab);
            playerObj.transform.parent = GridManager.instance.transform;
            playerObj.transform.localScale = Vector3.one;
            player = playerObj.GetComponent<GridPiece>();
            player.x = actPlayerPos.x;
            player.y = actPlayerPos.y;
            player.initType();

            GridManager.instance.addToCurrentGrid(player);
        }
        else {
            //use the existing preloaded instance
            Player instance = GridManager.instance.player;
            instance.x = actPlayerPos.x;
            instance.y = actPlayerPos.y;
            instance.gridPos = _playerGridPos;
            instance.resetLastGridPos();
            instance.nextPoint = instance.gridPos;
            GridManager.instance.addPiece(instance);
            instance.gameObject.SetActive(true);
        }
    }

    public override void generateEnemies(ComputerNode[,] _nodeMap, Mission ourMission) {
        // The mission and grid size are refreshed here; only _playerSide and _playerGridPos carry
        // over from generatePlayerAndExit.
        _mission = ourMission;
        _gridWidth = GridManager.instance.gridWidth;
        _gridHeight = GridManager.instance.gridHeight;

        Vector2 gridPos = Vector2.zero;
        // Places the first squid on the side opposite the player. For example, a player on UP puts
        // the squid on row 0 at a random x.
        if(_playerSide == GridPiece.Dir.UP) {
            gridPos = new Vector2(Random.Range(0, _gridWidth), 0);
        } else if(_playerSide == GridPiece.Dir.RIGHT) {
            gridPos = new Vector2(0, Random.Range(0, _gridHeight));
        } else if(_playerSide == GridPiece.Dir.DOWN) {
            gridPos = new Vector2(Random.Range(0, _gridWidth), _gridHeight - 1);
        } else if(_playerSide == GridPiece.Dir.LEFT) {
            gridPos = new Vector2(_gridWidth - 1, Random.Range(0, _gridHeight));
        }

        GameObject enemyObj = (GameObject)GameObject.Instantiate(squidEnemyPrefab);
        enemyObj.transform.parent = GridManager.instance.transform;
        enemyObj.transform.localScale = Vector3.one;

        Enemy enemy = enemyObj.GetComponent<Enemy>();

        Vector2 realPos = GridManager.instance.toActualCoord(gridPos);
        enemy.x = realPos.x;
        enemy.y = realPos.y;
        enemy.initType();

        GridManager.instance.addToCurrentGrid(enemy);

        //do the second one
        if(secondSquidEnemyPrefab != null) {
            gridPos = Vector2.zero;
            if(_playerSide == GridPiece.Dir.UP || _playerSide == GridPiece.Dir.DOWN) {
                // Sends the second squid to whichever side column is farther from the player,
                // comparing the distance to the right edge with x itself. Example with width 7:
                // player x 5 gives |5-7+1| = 1 < 5, so column 0 is used, and player x 3 is
                // equidistant, so a coin flip decides.
                if(Mathf.Abs(_playerGridPos.x - _gridWidth + 1) < _playerGridPos.x) {
                    gridPos = new Vector2(0, Random.Range(0, _gridHeight));
                } else if(Mathf.Abs(_playerGridPos.x - _gridWidth + 1) > _playerGridPos.x) {
                    gridPos = new Vector2(_gridWidth - 1, Random.Range(0, _gridHeight));
                } else if(Random.value <= 0.5f) {
                    gridPos = new Vector2(0, Random.Range(0, _gridHeight));
                } else {
                    gridPos = new Vector2(_gridWidth - 1, Random.Range(0, _gridHeight));
                }
            } else if(_playerSide == GridPiece.Dir.RIGHT || _playerSide == GridPiece.Dir.LEFT) {
                // Same rule vertically: the second squid goes on the bottom or top row, whichever
                // is farther from the player's y, with a coin flip on a tie.
                if(Mathf.Abs(_playerGridPos.y - _gridHeight + 1) < _playerGridPos.y) {
                    gridPos = new Vector2(Random.Range(0, _gridWidth), 0);
                } else if(Mathf.Abs(_playerGridPos.y - _gridHeight + 1) > _playerGridPos.y) {
                    gridPos = new Vector2(Random.Range(0, _gridWidth), _gridHeight - 1);
                } else if(Random.value <= 0.5f) {
                    gridPos = new Vector2(Random.Range(0, _gridWidth), 0);
                } else {
                    gridPos = new Vector2(Random.Range(0, _gridWidth), _gridHeight - 1);
                }
            }
            enemyObj = (GameObject)GameObject.Instantiate(secondSquidEnemyPrefab);
            enemyObj.transform.parent = GridManager.instance.transform;
            enemyObj.transform.localScale = Vector3.one;

            enemy = enemyObj.GetComponent<Enemy>();

            realPos = GridManager.instance.toActualCoord(gridPos);
            enemy.x = realPos.x;
            enemy.y = realPos.y;
            enemy.initType();

            GridManager.instance.addToCurrentGrid(enemy);
        }
    }

    public override void generateBuriedObjects(ComputerNode[,] _nodeMap, Mission ourMission) {
        _mission = ourMission;
        _gridWidth = GridManager.instance.gridWidth;
        _gridHeight = GridManager.instance.gridHeight;

        // Every cell gets a mine, including the player's and enemies' cells, so width times height
        // mines are created.
        for(int j = 0; j < _gridWidth; j++) {
            for(int k = 0; k < _gridHeight; k++) {
                Vector2 gridPos = new Vector2(j, k);
                Vector2 realPos = GridManager.instance.toActualCoord(gridPos);
                GameObject mineObj = (GameObject)GameObject.Instantiate(moneyMinePrefab);
                mineObj.transform.parent = GridManager.instance.transform;
                mineObj.transform.localScale = Vector3.one;

                BuriedPiece buriedPiece = mineObj.GetComponent<BuriedPiece>();
                buriedPiece.x = realPos.x;
                buriedPiece.y = realPos.y;
                buriedPiece.initType();

                GridManager.instance.addToCurrentGrid(buriedPiece);
            }
        }
    }
}

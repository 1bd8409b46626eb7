/*
 * Runs a treasure hunt: the player must reach a single treasure piece on a small grid while two
 * enemies move about, and clues point the way. prepareLevel fixes level 4 and rolls the layout,
 * and initStatusBar shows the goal and the enemies. activateClue builds a hint from where the
 * treasure lies relative to the player. checkLoseCondition ends the run when the distance check
 * fails or the player runs out of money. Win and loss each notify the grid manager first, then
 * show their text after a short Invoke delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureHuntGridManager : GridManager
{
    public override void Start ()
    {
        base.Start ();
    }
    
    /// <summary>
    /// Killing an enemy in this mode gives the player 4000 money.
    /// </summary>
    public override void enemyKilled ()
    {
        _player.changeMoney(4000);
    }
}

public class TreasureHuntMission : Mission
{
    public int neededMoney = 1000;

    /// <summary>
    /// Hides an inherited member of the same name. It counts the clues taken in file order and is
    /// reset by prepareLevel.
    /// </summary>
    public new static int clueNum = 0;
    
    protected bool _aboutToWin;
    
    public string[] introFiles;
    public string[] duoIntroFiles;
    public GameObject targetText;
    
    public override void initStatusBar ()
    {
        // The status bar shows, in order, a "Goal:" label, the treasure sprite, an "Enemies:"
        // label and one sprite per enemy. Each label is sized by its measured text width.
        GameObject gUITextMesh2 = Instantiate(targetText) as GameObject;
        
        tk2dTextMesh textMesh = gUITextMesh2.GetComponent<tk2dTextMesh> ();
        textMesh.text = "Goal:";
        textMesh.Commit ();
        Bounds textBounds = textMesh.GetEstimatedMeshBoundsForString (textMesh.text);
        GridManager.instance.statusBar.addStatusBarItem (gUITextMesh2, textBounds.size.x);
        
        GameObject t = GridManager.instance.treasure.statusBarSprite;
        GridManager.instance.statusBar.addStatusBarItem (t, 2, StatusBar.StatusBarAlign.Center);
        
        GameObject gUITextMesh = Instantiate(targetText) as GameObject;
        
        textMesh = gUITextMesh.GetComponent<tk2dTextMesh> ();
        textMesh.text = "Enemies:";
        textMesh.Commit ();
        textBounds = textMesh.GetEstimatedMeshBoundsForString (textMesh.text);
        GridManager.instance.statusBar.addStatusBarItem (gUITextMesh, textBounds.size.x);
        
        foreach(Enemy enemy in GridManager.instance.enemies)
        {
            GridManager.instance.statusBar.addStatusBarItem (enemy.statusBarSprite, 1.2f, StatusBar.StatusBarAlign.Center);
        }
    }
    
    public override void prepareLevel ()
    {
        clueNum = 0;
        GridManager.levelNum = 4;
        // Integer Random.Range excludes its maximum: money is 95 to 110, width 4 to 6, height 4 to
        // 5, and there are exactly 3 clues and 1 money pickup.
        GridManager.instance.money = Random.Range (19, 23) * 5;
        GridManager.instance.gridWidth = Random.Range (4, 7);
        GridManager.instance.gridHeight = Random.Range (4, 6);
        _numClues = Random.Range (3, 4);
        _numMoney = Random.Range (1, 2);
        _numTreasure = 1;
        
        _firstEnemyPrefab = GlobalFuncs.getRandom<GameObject>(new GameObject[]{stationaryEnemyPrefab,
            aggresiveEnemyPrefab, clockwiseEnemyPrefab, randomEnemyPrefab});
        
        // The second enemy is always the stationary type.
        _secondEnemyPrefab = GlobalFuncs.getRandom<GameObject>(new GameObject[]{stationaryEnemyPrefab});
        _usesSecondEnemy = true;
    }
    
    public override void activateIntroText ()
    {
        if(!_usesSecondEnemy)
        {
            GridManager.instance.textWindow.activateText(RandomTextParser
            .introText(string.Format("introtext/{0}", GlobalFuncs.getRandom(introFiles)),
            _enemyName, GridManager.instance.money, _enemy.behaviourDescription()));
        }
        else
        {
            GridManager.instance.textWindow.activateText(RandomTextParser
            .secondEnemyIntro(string.Format("introtext/{0}", GlobalFuncs.getRandom(duoIntroFiles)),
            _enemyName, _secondEnemyName, GridManager.instance.money, _enemy.behaviourDescription(),
            _secondEnemy.behaviourDescription()));
        }
    }
    
    public override void treasureFound ()
    {
        // The flag makes the win run only once, and it also stops checkLoseCondition from
        // declaring the player broke.
        if(!_aboutToWin)
        {
            _aboutToWin = true;
            
            GridManager.instance.missionAccomplished();
            
            Invoke("finishWin", 1);
        }
    }
    
    public void finishWin()
    {
        GridManager.instance.textWindow.activateText(RandomTextParser
            .introText("datawintext", _enemyName, GridManager.instance.money));
    }
    
    public override void checkLoseCondition ()
    {
        Player p = GridManager.instance.player;
        ComputerNode node = GridManager.instance.currentNode(p.gridPos);
        int disttotreasure = GridManager.instance.distToPiece(p.gridPos, GridManager.instance.treasure);

        // A distance of -1 fails the mission and shows the disconnect text after half a second.
        if(disttotreasure == -1)
        {
            GridManager.instance.missionFailed();
            Invoke("finishPlayerDisconnected", .5f);
        }
        
        // The player counts as broke only when unlocked, standing on a node without money, and
        // holding less than neededMoney (1000 by default).
        if(!p.locked && !node.hasMoney
            && GridManager.instance.money < neededMoney && !_aboutToWin)
        {
            GridManager.instance.missionFailed();
            Invoke("finishPlayerBroke", .5f);
        }
    }
    
    public override void activateClue ()
    {
        Player p = GridManager.instance.player;
        
        // The first two clues come from cluefiles in order, at indexes 0 and 1. After that, one is
        // picked at random from index 2 to the end.
        string clueFile = "cluetext/" + cluefiles[UnityEngine.Random.Range(clueNum,cluefiles.Length)];
        if(clueNum < 2)
        {
            clueFile = "cluetext/" + cluefiles[clueNum++];
        }
        
        List<string> directions = new List<string>();
        // At most one horizontal and one vertical direction are collected, and one is picked at
        // random; "NEAR" means the player is on the treasure's cell. For example, a treasure at
        // (0, 3) with the player at (2, 1) gives LEFT or UP.
        if(GridManager.instance.treasure.gridPos.x < p.gridPos.x)
        {
            directions.Add("LEFT");
        }
        else if(GridManager.instance.treasure.gridPos.x > p.gridPos.x)
        {
            directions.Add("RIGHT");
        }
        if(GridManager.instance.treasure.gridPos.y < p.gridPos.y)
        {
            directions.Add("DOWN");
        }
        else if(GridManager.instance.treasure.gridPos.y > p.gridPos.y)
        {
            directions.Add("UP");
        }
        
        string d = "NEAR";
        if(directions.Count > 0)
        {
            d = GlobalFuncs.getRandom(directions);
        }

        ComputerNode currNode = GridManager.instance.currentNode(GridManager.instance.treasure.gridPos);
        
        int availablemods = 0;
        
        // Counts the neighbours returned for the treasure's node; the count is passed into the
        // clue text.
        foreach(Vector2 neighbor in currNode.allNeighbors())
        {
            ++availablemods;
        }
        
        List<string> edges = new List<string>();
        // Edges are chosen the same way. On a 4 by 4 grid, a treasure at (0, 3) gives LEFT EDGE or
        // TOP EDGE, and one touching no edge gives "CENTER".
        if(GridManager.instance.treasure.gridPos.x == 0)
        {
            edges.Add("LEFT EDGE");
        }
        else if(GridManager.instance.treasure.gridPos.x == GridManager.instance.gridWidth-1)
        {
            edges.Add("RIGHT EDGE");
        }
        if(GridManager.instance.treasure.gridPos.y == 0)
        {
            edges.Add("BOTTOM EDGE");
        }
        else if(GridManager.instance.treasure.gridPos.y == GridManager.instance.gridHeight-1)
        {
            edges.Add("TOP EDGE");
        }
        
        string edge = "CENTER";
        if(edges.Count > 0)
        {
            edge = GlobalFuncs.getRandom(edges);
        }
        
        GridManager.instance.textWindow.activateText(RandomTextParser
            .treasureClueText(clueFile, d, availablemods, edge), true);
    }
    
    public void finishPlayerBroke()
    {
        GridManager.instance.textWindow.activateText(RandomTextParser.introText("nomoneytext", _enemyName,
                                                                                GridManager.instance.money));
    }
    
    public void finishPlayerDisconnected()
    {
        GridManager.instance.textWindow.activateText(RandomTextParser.introText("disconnecttext", _enemyName,
                                                                                GridManager.instance.money));
    }
}

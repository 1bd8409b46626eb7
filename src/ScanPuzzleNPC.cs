/*
 * Runs a three-round hub dig puzzle. Colliding with the NPC buries one special treasure and
 * several eggs at puzzleLocations in shuffled order, and stepping on any of those cells opens a
 * check chat whose close handler forces a dig. A wrong dig sets the static justFailed flag, so the
 * next collision clears the cells and restarts the round. A dug special treasure calls
 * specialTreasureDugUp, which either advances the round and sends the player back to the NPC, or,
 * after the final round, has the NPC walk pathToWarp to the special exit. _puzzleLevel runs 0, 1,
 * 2, and 3 once solved; the solved state is kept in PersistentHubManager.scanPuzzleSolved and
 * restored by Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScanPuzzleNPC : BasicNPC {
	
    public GameObject eggPrefab;
    public GameObject specialTreasurePrefab;

    protected Player _player;
    protected bool _playingPuzzle = false;
    /// <summary>
    /// 0 and 1 are the shuffled rounds, 2 is the final round with a fixed solution at
    /// finalPuzzleLocation, and 3 means solved.
    /// </summary>
    protected int _puzzleLevel = 0;
    public Vector2[] puzzleLocations;
    /// <summary>
    /// The cell holding the special treasure this round; waitForPlayerTurnAndDig compares the
    /// player's cell against it.
    /// </summary>
    protected Vector2 _solutionPos;
    public Vector2 finalPuzzleLocation;

    public Vector2[] pathToWarp;
    /// <summary>
    /// Index of the next pathToWarp entry to use as _nextPoint.
    /// </summary>
    protected int _currentPathIndex = 0;
    protected bool _followingPathToWarp = false;
    protected bool _atWarp = false;
    protected bool _toldPlayerAboutWarp = false;
    public GameObject specialExit;

    protected bool _waitThisTurn = false; // to let the nav police taking his position

    /// <summary>
    /// Static, so the flag is shared by every instance and outlasts this object until onCollide
    /// clears it.
    /// </summary>
    public static bool justFailed = false;

	/// <summary>
	/// Starts this instance.
	/// </summary>
	public override void Start()
	{
		base.Start();

        // A solved puzzle skips straight to the end state: round 3, exit shown, NPC placed at the
        // last path cell and its x/y moved to match, warp chat as the default chat.
        if (PersistentHubManager.instance.scanPuzzleSolved)
        {
            _atWarp = true;
            specialExit.SetActive(true);
            _puzzleLevel = 3;
            _gridPos = pathToWarp[pathToWarp.Length - 1];
            _nextPoint = _gridPos;

            Vector2 trueCoord = GridManager.instance.toActualCoord(_gridPos);
            x = trueCoord.x;
            y = trueCoord.y;

            npcChatFilename = "town/scanpuzzlewarp";
            _toldPlayerAboutWarp = true;
        }

        // When the hub has a virus, the NPC is hidden and taken off the grid.
        if (PersistentHubManager.instance.hasVirus)
        {
            _spriteRender.enabled = false;
            GridManager.instance.removeFromGame(this);
        }
	}

	public override void performTurn()
	{
        // Outside its own turn, the NPC checks its own cell for the player and treats a hit as a
        // collision.
        if (!_isOurTurn)
        {
            // we got collided, do the nav police check
            foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(_gridPos))
            {
                if (piece.hasType(Player.PLAYER_TYPE))
                {
                    onCollide(piece as Player);
                    return;
                }
            }
        }

        if (_playingPuzzle)
        {
            // Any puzzle cell, the solution included, opens the check chat; closing it forces a
            // dig. _playingPuzzle is cleared so the check fires once per round.
            foreach (Vector2 pos in puzzleLocations)
            {
                if (_player.gridPos == pos)
                {
                    DungeonEnemy.currentEnemyName = npcName;
                    DungeonEnemy.currentEnemySprite = _canonicalSprite;
                    DungeonGridManager.dungInstance.dungChatWindow.activateFile("town/scanpuzzlecheck", npcName.ToUpper() + ".CHAT");

                    DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(forcePlayerToDig);

                    _playingPuzzle = false;
                }
            }

            // In round 2 the solution sits at finalPuzzleLocation, so it gets its own check.
            if (_player.gridPos == _solutionPos && _puzzleLevel >= 2)
            {
                DungeonEnemy.currentEnemyName = npcName;
                DungeonEnemy.currentEnemySprite = _canonicalSprite;
                DungeonGridManager.dungInstance.dungChatWindow.activateFile("town/scanpuzzlecheckfinal", npcName.ToUpper() + ".CHAT");

                DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(forcePlayerToDig);

                _playingPuzzle = false;
            }
        }

        // Skips one turn right after the solve, because specialTreasureDugUp has already set the
        // first path step.
        if (_waitThisTurn)
        {
            _waitThisTurn = false;
            return;
        }

        if (_followingPathToWarp)
        {
            // With a 3-cell path, the solve sets cell 0, one turn is skipped, cells 1 and 2
            // follow, and the next turn shows the exit.
            if (_currentPathIndex < pathToWarp.Length)
            {
                _nextPoint = pathToWarp[_currentPathIndex++];
                audio.PlayOneShot(walkSound);
            }
            else
            {
                // we reached the end
                specialExit.SetActive(true);
                _followingPathToWarp = false;
                _atWarp = true;
                npcChatFilename = "town/scanpuzzlewarp";

                // While following the path, onCollide does not end the turn, so it is ended here
                // once the warp is reached.
                endTurn(); // end our turn for the first time because we reached the warp
            }
        }

		base.performTurn();
	}

    public void forcePlayerToDig()
    {
        StartCoroutine(waitForPlayerTurnAndDig());
    }

    /// <summary>
    /// The dig waits for the player's turn. After the dig, a cell other than _solutionPos marks the
    /// attempt as failed for the next collision.
    /// </summary>
    protected IEnumerator waitForPlayerTurnAndDig()
    {
        while (!_player.isOurTurn)
            yield return 0;

        DungeonGridManager.dungInstance.digProgram.programPressed();
        
        // failed
        if (_player.gridPos != _solutionPos)
        {
            justFailed = true;
        }
    }
    
    public void specialTreasureDugUp()
    {
        // Rounds 0 and 1: shows the correct chat, advances the round, and sends the player back to
        // the NPC when the chat closes, which starts the next round.
        if (_puzzleLevel < 2)
        {
            DungeonEnemy.currentEnemyName = npcName;
            DungeonEnemy.currentEnemySprite = _canonicalSprite;
            DungeonGridManager.dungInstance.dungChatWindow.activateFile("town/scanpuzzlecorrect", npcName.ToUpper() + ".CHAT");

            DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(bringPlayerBackToPosition);
            ++_puzzleLevel;
        }
        else
        {
            DungeonEnemy.currentEnemyName = npcName;
            DungeonEnemy.currentEnemySprite = _canonicalSprite;
            DungeonGridManager.dungInstance.dungChatWindow.activateFile("town/scanpuzzlesolved", npcName.ToUpper() + ".CHAT");
            
            // Round 2 solved: the level becomes 3, the player's turn is ended, the walk to the
            // warp begins, and the solve is stored persistently.
            ++_puzzleLevel;

            _player.endTurn();

            _currentPathIndex = 0;
            _followingPathToWarp = true;
            _waitThisTurn = true;
            _nextPoint = pathToWarp[_currentPathIndex++];
            audio.PlayOneShot(walkSound);

            PersistentHubManager.instance.scanPuzzleSolved = true;
        }
    }

    public void bringPlayerBackToPosition()
    {
        // Sets the NPC's cell as the player's next point, so the player moves back onto the NPC.
        _player.nextPoint = _gridPos;
        audio.PlayOneShot(walkSound);
    }

    public override void onCollide(Player player)
    {
        _player = player;
        // we can collide with the npc, but don't have to interact with them, so we can do multiple things at hub

        if (_atWarp && !_toldPlayerAboutWarp)
        {
            DungeonEnemy.currentEnemyName = npcName;
            DungeonEnemy.currentEnemySprite = _canonicalSprite;
            DungeonGridManager.dungInstance.dungChatWindow.activateFile("town/scanpuzzlewarp", npcName.ToUpper() + ".CHAT");
            _toldPlayerAboutWarp = true;
        }

        // poor player moved onto a special egg spot, so take it back and bring it to the center
        // this chat is auto, not player driven
        if (!_playingPuzzle && _puzzleLevel < 2)
        {
            // Cancels the player's path and ends their turn before the new round is set up.
            _player.followingPath = false;
            _player.nextPoint = _player.gridPos;
            _player.endTurn();

            string chatFileToLoad = "town/scanpuzzleintro";
            // Leftovers exist from the second round on, or after a failed dig in any round.
            bool clearOldItems = _puzzleLevel > 0;

            // failed the attempt!
            if (justFailed)
            {
                justFailed = false;
                clearOldItems = true;
                chatFileToLoad = "town/scanpuzzleafteregg";
            }

            // After a failed try or from the second round on, nodes are unsiphoned and leftover
            // buried pieces are removed before respawning, so no two items share a spot.
            if (clearOldItems)
            {
                // remove the previous items if they exist (on second instance)
                foreach (Vector2 loc in puzzleLocations)
                {
                    GridManager.instance.currentNode(loc).unsiphonNode();

                    if (DungeonGridManager.dungInstance.getBuried(loc) != null)
                    {
                        // then we don't need it anymore, we just want the special treasure
                        GridManager.instance.removeFromGame(DungeonGridManager.dungInstance.getBuried(loc));
                    }
                }

                // From round 1 on, intro2 is used even after a failure, which overrides the
                // after-egg chat.
                if (_puzzleLevel > 0)
                {
                    chatFileToLoad = "town/scanpuzzleintro2";
                }
            }
            
            DungeonEnemy.currentEnemyName = npcName;
            DungeonEnemy.currentEnemySprite = _canonicalSprite;
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(chatFileToLoad, npcName.ToUpper() + ".CHAT");
            
            // Exactly one special treasure goes to slot 0 and eggs fill the rest, so
            // puzzleLocations needs at least one entry; with 4 locations, shuffling puts 1
            // treasure and 3 eggs in random cells.
            GameObject[] treasures = new GameObject[puzzleLocations.Length];
            treasures[0] = specialTreasurePrefab;
            for (int i = 1; i < puzzleLocations.Length; ++i)
            {
                treasures[i] = eggPrefab;
            }

            treasures.shuffle<GameObject>();
            for (int i = 0; i < puzzleLocations.Length; ++i)
            {
                Vector2 location = puzzleLocations[i];
                Vector2 truePos = GridManager.instance.toActualCoord(location);

                // spawn the treasure!
                GameObject treasureChest = Instantiate(treasures[i]) as GameObject;
                // Only the special treasure records the solution cell and gets this NPC as its
                // callback target.
                if (treasures[i] == specialTreasurePrefab)
                {
                    _solutionPos = location;
                    treasureChest.GetComponent<ScanPuzzleTreasure>().myNPC = this;
                }
                // Each piece is parented to the grid at unit scale, placed at the world coordinate
                // of its cell, given its type, and then registered on the grid.
                treasureChest.transform.parent = GridManager.instance.transform;
                treasureChest.transform.localScale = Vector3.one;
                GridPiece treasurePiece = treasureChest.GetComponent<GridPiece>();
                treasurePiece.x = truePos.x;
                treasurePiece.y = truePos.y;
                treasurePiece.initType();

                // put it on the grid
                GridManager.instance.addToCurrentGrid(treasurePiece);
            }

            _playingPuzzle = true;
        }
        else if (!_playingPuzzle && _puzzleLevel == 2) // final stage
        {
            // clean up the previously seen eggs
            foreach (Vector2 loc in puzzleLocations)
            {
                GridManager.instance.currentNode(loc).unsiphonNode();

                if (DungeonGridManager.dungInstance.getBuried(loc) != null)
                {
                    // then we don't need it anymore, we just want the special treasure
                    GridManager.instance.removeFromGame(DungeonGridManager.dungInstance.getBuried(loc));
                }
            }

            string chatFileToLoad = "town/scanpuzzleintro3";

            DungeonEnemy.currentEnemyName = npcName;
            DungeonEnemy.currentEnemySprite = _canonicalSprite;
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(chatFileToLoad, npcName.ToUpper() + ".CHAT");

            // BOOM, spawn the eggs at every neighbor
            foreach (Vector2 loc in puzzleLocations)
            {
                Vector2 truePos = GridManager.instance.toActualCoord(loc);

                // spawn the treasure!
                GameObject treasureChest = Instantiate(eggPrefab) as GameObject;
                treasureChest.transform.parent = GridManager.instance.transform;
                treasureChest.transform.localScale = Vector3.one;
                GridPiece treasurePiece = treasureChest.GetComponent<GridPiece>();
                treasurePiece.x = truePos.x;
                treasurePiece.y = truePos.y;
                treasurePiece.initType();

                // put it on the grid
                GridManager.instance.addToCurrentGrid(treasurePiece);
            }

            // The solution node is unsiphoned too, since it is handled apart from the
            // puzzleLocations loop.
            GridManager.instance.currentNode(finalPuzzleLocation).unsiphonNode();

            _solutionPos = finalPuzzleLocation;
            Vector2 solutionTruePos = GridManager.instance.toActualCoord(_solutionPos);
            GameObject treasureChest2 = Instantiate(specialTreasurePrefab) as GameObject;
            treasureChest2.transform.parent = GridManager.instance.transform;
            treasureChest2.transform.localScale = Vector3.one;
            GridPiece treasurePiece2 = treasureChest2.GetComponent<GridPiece>();
            treasurePiece2.x = solutionTruePos.x;
            treasurePiece2.y = solutionTruePos.y;
            treasurePiece2.initType();
            treasureChest2.GetComponent<ScanPuzzleTreasure>().myNPC = this;

            // put it on the grid
            GridManager.instance.addToCurrentGrid(treasurePiece2);

            _playingPuzzle = true;
        }

        // don't end our turn if we're walking away
        if (!_followingPathToWarp)
        {
            // While walking to the warp the NPC keeps its turn for the path steps; the warp
            // arrival ends it instead.
            endTurn();
        }
    }
}

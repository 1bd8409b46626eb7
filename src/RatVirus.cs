/*
 * Runs a scripted theft by a virus NPC. Start locks the player's input, and a coroutine then waits
 * for the player's turn, shows the virus, takes half the player's money and plans an A* route to a
 * random cell. performTurn walks that route one step per turn; at its end the piece turns into an
 * enemy and input is released. Touching the player (onCollide) opens a chat file picked from the
 * stolen amount, a persistent encounter counter and whether the virus is iced. When that chat
 * closes, finishChat removes the virus, or finishFrozenChat warps to a new dungeon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RatVirus : BasicNPC {
    /// <summary>
    /// networkName, paletteIndex, dungeonLevelNames, bgPrefabToLoad and bgMusic are only read by
    /// finishFrozenChat, which copies them into PersistentHubManager before the dungeon warp.
    /// </summary>
    [HideInInspector]
    public string networkName = "Ratnet";
    [HideInInspector]
    public int paletteIndex = 4;
    public string[] dungeonLevelNames;
    public string bgPrefabToLoad = "Levels/Ratnet/bgobj";
    public AudioClip bgMusic;

    /// <summary>
    /// Resource paths of the chat scripts onCollide can pick: three normal ones by encounter count,
    /// one for an iced virus, and one for when nothing was stolen.
    /// </summary>
    public string normalRunFile = "Levels/Ratnet/virus_run";
    public string normalRunFile2 = "Levels/Ratnet/virus_run_2";
    public string normalRunFile3 = "Levels/Ratnet/virus_run_3";
    public string frozenRunFile = "Levels/Ratnet/frozen_virus_run";
    public string noMoneyRunFile = "Levels/Ratnet/virus_run_no_money";

	private Player _player;
    public AudioClip appearSound;
    public AudioClip cashSound;
    public GameObject moneyGainFlyTextPrefab;

    /// <summary>
    /// Route from findAStarPath. Index 0 is the cell the virus already stands on, so performTurn
    /// increments the index before walking.
    /// </summary>
    protected Vector2[] _myPath;
    protected int _myPathIndex = 0;
    protected bool _followingPath = false;
    protected bool _leaving = false;
    /// <summary>
    /// Stays 0 until the theft step runs, so a collision before then picks noMoneyRunFile.
    /// </summary>
    protected int _moneyStolen = 0;

	public override void Start ()
    {
		base.Start ();
		
		_player = GridManager.instance.player;
		
		// hold off on the player until he gets stolen from
		_player.inputLocked = true;
		
		// Input stays locked until the virus either gives up on a route or reaches the end of it.
		StartCoroutine(waitToAppear());
	}
	
	/// <summary>
	/// Always false, so whatever base code reads this never sees the virus as stunned.
	/// </summary>
	public override bool stunned
	{
		get
		{
			return false;
		}
	}
	
	protected IEnumerator waitToAppear()
	{
		// Two end-of-frame waits, then polling each frame until the grid is in RUN_STATE on the
		// player's turn.
		for (int i = 0; i < 2; ++i)
			yield return new WaitForEndOfFrame();
			
		while (GridManager.instance.currentState != GridManager.GameState.RUN_STATE ||
		       !_player.isOurTurn)
			yield return 0;
		
		yield return new WaitForSeconds(0.3f);
		
		audio.PlayOneShot(appearSound);
		
		// The explosion is placed one unit along -z from the sprite.
		Instantiate(explosionPrefab, _spriteRender.transform.position - Vector3.forward, Quaternion.identity);
		_spriteRender.enabled = true;
        shouldSort = true;
        yield return new WaitForSeconds(0.6f);

        // Integer division rounds the theft down: with 75 money, 37 is taken and 38 stays.
        int moneyToLose = GridManager.instance.money / 2;
        GridManager.instance.money -= moneyToLose;

        // create the fly text
        GameObject flyTextObj = Instantiate(moneyGainFlyTextPrefab) as GameObject;
        FlyText flyText = flyTextObj.GetComponent<FlyText>();
        // The text starts at the money counter's x/y, keeps its own z, and is then retargeted at
        // this NPC, so it travels from the counter to the virus.
        flyText.target = GridManager.instance.moneyText.gameObject;
        flyTextObj.transform.position = new Vector3(flyText.target.transform.position.x, flyText.target.transform.position.y, // keep the same
            flyTextObj.transform.position.z);
        // now actually bring it from the NPC
        flyText.target = gameObject;
        flyText.setText(string.Format("-${0}", moneyToLose));
        _moneyStolen = moneyToLose;
        flyText.targetFunction = string.Empty; // we just want the destroy afterwards
        audio.PlayOneShot(cashSound);

        yield return new WaitForSeconds(1.3f);
        // now to move... let's get where we can go
        List<Vector2> maybeRunLocationsNoEnemies = new List<Vector2>(GridManager.instance.gridWidth * GridManager.instance.gridHeight);
        List<Vector2> maybeRunLocations = new List<Vector2>(GridManager.instance.gridWidth * GridManager.instance.gridHeight);
        for (int i = 0; i < GridManager.instance.gridWidth; ++i)
        {
            for (int j = 0; j < GridManager.instance.gridHeight; ++j)
            {
                Vector2 point = new Vector2(i, j);

                if (point == _player.gridPos)
                    continue;

                // does this point exist on our grid?
                if (GridManager.instance.currentNode(point) == null)
                    continue;

                bool enemyOnPoint = false;
                foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(point))
                {
                    if (piece.hasType(Enemy.ENEMY_TYPE))
                    {
                        enemyOnPoint = true;
                        break;
                    }
                }

                if (enemyOnPoint)
                {
                    maybeRunLocations.Add(point);
                }
                else
                {
                    maybeRunLocationsNoEnemies.Add(point);
                }
            }
        }

        Vector2 targetPoint;
        bool foundTargetPoint = false;
        // Cells without enemies are preferred; cells holding an enemy are used only when no empty
        // one exists.
        if (maybeRunLocationsNoEnemies.Count > 0)
        {
            targetPoint = maybeRunLocationsNoEnemies.getRandom();
            foundTargetPoint = true;
        }
        else
        {
            targetPoint = maybeRunLocations.getRandom();
            foundTargetPoint = true;
        }

        // alright, now that we have the target, just walk there
        _myPath = GridManager.instance.findAStarPath(_gridPos, targetPoint, weightOfVertex);

        // don't mind us
        if (!foundTargetPoint || _myPath == null || _myPath.Length < 2)
        {
            // A route shorter than 2 holds no step beyond the current cell, so the virus releases
            // input and vanishes the way it came.
            _player.inputLocked = false;
            audio.PlayOneShot(appearSound);
            Instantiate(explosionPrefab, _spriteRender.transform.position - Vector3.forward, Quaternion.identity);
            GridManager.instance.removeFromGame(this);
            yield break;
        }

        // From here on, each performTurn takes one step.
        _myPathIndex = 0;
        _followingPath = true;
	}
	
	public override void performTurn()
	{
        base.performTurn();

        if (_followingPath)
        {
            // With a 4-point route, turns 1 to 3 walk to points 1 to 3, and turn 4 finds index 4
            // past the end and runs the enemy switch.
            ++_myPathIndex;
            if (_myPathIndex < _myPath.Length)
            {
                walkTo(_myPath[_myPathIndex]);
            }
            else
            {
                // turn us into an enemy now!
                _followingPath = false;
                // Assignment replaces every type bit with ENEMY_TYPE, which drops the NPC bit.
                _type = Enemy.ENEMY_TYPE;

                _player.inputLocked = false;
            }
        }
	}
	
	public override void onCollide(Player player)
	{
        // _alive is cleared below, so only the first collision runs.
        if (!_alive)
            return;

        // The sprite and name are set so the chat window shows this virus as the speaker.
        DungeonEnemy.currentEnemySprite = _canonicalSprite;
        DungeonEnemy.currentEnemyName = npcName;
        // Puts the NPC bit back on top of the enemy type set at the end of the run.
        _type |= NPC_TYPE;

		endTurn();
		
		_leaving = true;
		// death event
		_alive = false;

        // No ice object means a normal chat; an iced virus gets the frozen chat, which ends in a
        // dungeon warp.
        if (_iceObj == null)
        {
            // activate the chat window
            DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(finishChat);

            string runFile = normalRunFile;

            // With money stolen, the counter goes 0 to 1 with the normal file, then 1 to 2 with
            // run 2, and at 2 it stays there, so run 3 plays from the third encounter on.
            if (_moneyStolen == 0)
            {
                runFile = noMoneyRunFile;
            }
            else if (PersistentHubManager.instance.numTimesSeenVirus == 1)
            {
                runFile = normalRunFile2;
                PersistentHubManager.instance.numTimesSeenVirus++;
            }
            else if (PersistentHubManager.instance.numTimesSeenVirus == 2)
            {
                runFile = normalRunFile3;
            }
            else
            {
                PersistentHubManager.instance.numTimesSeenVirus++;
            }

            DungeonGridManager.dungInstance.dungChatWindow.activateFile(runFile, npcName.ToUpper() + ".CHAT");
        }
        else
        {
            DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(finishFrozenChat);
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(frozenRunFile, npcName.ToUpper() + ".CHAT");
        }
	}

    /// <summary>
    /// Chat-close callback for the normal case: plays the sound and explosion through global audio
    /// and takes the virus off the grid.
    /// </summary>
    public void finishChat()
    {
        GlobalAudio.instance.audio.PlayOneShot(appearSound);

        Instantiate(explosionPrefab, _spriteRender.transform.position - Vector3.forward, Quaternion.identity);
        GridManager.instance.removeFromGame(this);
    }

    /// <summary>
    /// Chat-close callback for the iced case: the virus is hidden, the hub manager gets this
    /// network's level set, name, music, palette and background prefab, and then the dungeon warp
    /// starts.
    /// </summary>
    public void finishFrozenChat()
    {
        GlobalAudio.instance.audio.PlayOneShot(appearSound);

        Instantiate(explosionPrefab, _spriteRender.transform.position - Vector3.forward, Quaternion.identity);

        gameObject.SetActive(false);

        // setup the hub manager for the switch
        PersistentHubManager.instance.levelNameSet = dungeonLevelNames;
        // load the level
        LevelLookup lookup = PersistentHubManager.instance.GetComponent<LevelLookup>();

        PersistentHubManager.instance.levelName = networkName;

        PersistentHubManager.instance.levelBgMusic = bgMusic;
        PersistentHubManager.instance.levelPaletteIndex = paletteIndex;
        PersistentHubManager.instance.levelBgPrefabToLoad = bgPrefabToLoad;

        DungeonGridManager.dungInstance.warpToNewDungeon();
    }

    /// <summary>
    /// A uniform weight of 1 for every vertex given to findAStarPath.
    /// </summary>
    public int weightOfVertex(Vector2 point)
    {
        return 001;
    }
}

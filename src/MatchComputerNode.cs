/*
 * A tile that, once activated, shows the Manhattan distance from its cell to the enemy and flashes
 * every grid cell at that same distance. Activation is deferred: activateTile raises
 * _activateClueNextTurn and starts the enemy turn. On the next performTurn, activateClue shows the
 * text and spawns one-shot flashes, and updateClueText writes the number. Pressing the tile while
 * the clue is visible covers the same cells with persistent flashes until it is released. Update
 * shows "?" while the held clue is dragged outside its bounds, and disables clicking while the
 * clue shows or there is no enemy.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchComputerNode : MatchTile
{
    public tk2dTextMesh clueText;
    /// <summary>
    /// Pending activation, set by activateTile or startActivated and cleared in performTurn or when
    /// a match kills the tile. clueIsVisible counts it as visible, so a second click before the
    /// turn runs goes to base.activateTile instead of queuing again.
    /// </summary>
    protected bool _activateClueNextTurn;
    protected bool _activateFlashNextTurn;

    public bool startActivated;
    public GameObject flashPrefab;

    public GameObject persistentFlashPrefab;
    protected bool _doingPersistentFlash;
    protected float _persistentFlashCounter;
    /// <summary>
    /// Distance cached by updateClueText; Update writes it back after a drag replaced the text with
    /// "?".
    /// </summary>
    protected int _lastDist;
    /// <summary>
    /// Persistent flashes spawned by startPersistentFlash; endPersistentFlash destroys and clears
    /// them.
    /// </summary>
    protected List<TileFlash> _currentPersistentFlashes = new List<TileFlash>();
    protected float _persistentFlashTutorialTime = 0.5f;

    protected static Color holdDownColor = (new Color32(49,231,171,255));

    protected override bool shouldShowClickMe()
    {
        // The hint stays until the hold-down step has been seen, and is hidden during the first
        // battle tutorial.
        return !PersistentHubManager.instance.haveSeenTutorial("computerSecondClicked") && !FlowerFirstBattleTutorial.firstBattleActive;
    }

    protected override bool shouldShowTooltip
    {
        get
        {
            return !clueIsVisible();
        }
    }


    public override void init()
    {
        base.init();
        _type = _type | MatchPiece.NODE_TYPE;
        
        if (startActivated)
        {
            // The clue is not shown here; it appears on the first performTurn.
            _activateClueNextTurn = true;
        }
    }

    public virtual bool clueIsVisible()
    {
        return clueText.gameObject.activeInHierarchy || _activateClueNextTurn;
    }

    public virtual void updateClueText()
    {
        if (MatchManager.instance.enemy != null)
        {
            // Manhattan distance in grid cells: a tile at (2,3) and an enemy at (5,1) give 3 + 2 =
            // 5.
            int distx = (int) Mathf.Abs(_gridPos.x - MatchManager.instance.enemy.gridPos.x);
            int disty = (int) Mathf.Abs(_gridPos.y - MatchManager.instance.enemy.gridPos.y);

            _lastDist = distx + disty;
            
            clueText.text = (distx + disty).ToString();
        }
        else
        {
            clueText.text = string.Empty;
            clueText.gameObject.SetActive(false);
        }
        
        clueText.Commit();
    }

    public virtual void deactivateClue()
    {
        clueText.text = string.Empty;
        clueText.gameObject.SetActive(false);
    }

    public override void activateTile()
    {
        //turn on clue
        if (MatchManager.instance.enemy != null &&
            !clueIsVisible())
        {
            // A first activation costs a turn: the clue is queued and the enemy moves, and the
            // clue appears in this tile's performTurn. Once the clue is visible, or when there is
            // no enemy, clicks fall through to base.activateTile.
            _activateClueNextTurn = true;
            MatchManager.instance.startEnemyTurn();
        }
        else
        {
            base.activateTile();
        }

        //tutorial
        if (matchType == MatchType.Computer && _clickMeActive)
        {
            // After the first click the hint changes to "Hold Down!", which points to the
            // press-and-hold flash, unless that step has already been seen.
            if (!PersistentHubManager.instance.haveSeenTutorial("computerSecondClicked"))
            {
                clickMeObj.GetComponent<tk2dTextMesh>().color = holdDownColor;
                foreach (tk2dTextMesh textMesh in clickMeObj.GetComponentsInChildren<tk2dTextMesh>())
                {
                    textMesh.text = "Hold\nDown!";
                    textMesh.Commit();
                }
            }

            PersistentHubManager.instance.tutotrialSeen("computerClicked");
        }
    }

    public override void onSwap()
    {
    }

    public override void onSwapCancel()
    {
    }

    public override void dieByMatch()
    {
        // Alive state is captured before base.dieByMatch, so the clue is hidden only when this
        // match actually kills the tile. Clearing the pending flag stops a queued clue from
        // appearing afterwards.
        bool alive = _alive;
        
        base.dieByMatch();

        if (alive &&
            !_alive &&
            clueIsVisible())
        {
            _activateClueNextTurn = false;
            deactivateClue();
        }
    }

    public virtual void activateClue()
    {
        audio.Play();
        
        clueText.gameObject.SetActive(true);

        //do tutorial stuffs here for the game tutorial
        if (Tutorial.instance != null && MatchManager.instance.actions > 0 && MatchManager.instance.enemy != null)
        {
            int distx = (int)Mathf.Abs(_gridPos.x - MatchManager.instance.enemy.gridPos.x);
            int disty = (int)Mathf.Abs(_gridPos.y - MatchManager.instance.enemy.gridPos.y);

            // The tutorial is told only when the tile is not on the enemy's own cell and actions
            // is above zero.
            if (distx + disty != 0)
            {
                Tutorial.instance.onComputerTileActivated();
            }
        }

        activateFlash();
    }

    public virtual void startPersistentFlash()
    {
        // Clearing the old flashes first keeps repeated presses from stacking them, and the
        // countdown restarts at 0.5 s.
        endPersistentFlash();
        
        _doingPersistentFlash = true;
        _persistentFlashCounter = _persistentFlashTutorialTime;
        
        int distx = (int)Mathf.Abs(_gridPos.x - MatchManager.instance.enemy.gridPos.x);
        int disty = (int)Mathf.Abs(_gridPos.y - MatchManager.instance.enemy.gridPos.y);
        int dist = distx + disty;
        
        // Every cell whose Manhattan distance from this tile equals the enemy's is marked, which
        // forms a diamond that includes the enemy's cell. For dist 1 from (2,2), the marked cells
        // are (1,2), (3,2), (2,1) and (2,3).
        for (int i = 0; i < MatchManager.instance.gridWidth; i++)
        {
            for (int j = 0; j < MatchManager.instance.gridHeight; j++)
            {
                distx = (int)Mathf.Abs(_gridPos.x - i);
                disty = (int)Mathf.Abs(_gridPos.y - j);
                
                if (dist == distx + disty)
                {
                    Vector2 spawnPos = MatchManager.instance.toActualCoord(new Vector2(i,j));
                    Vector2 spawnPos2 = MatchManager.instance.transform.TransformPoint(spawnPos);
                    Vector3 spawnVector3 = new Vector3(spawnPos2.x, spawnPos2.y, flashPrefab.transform.position.z);
                    GameObject goo = Instantiate(persistentFlashPrefab, spawnVector3, Quaternion.identity) as GameObject;
                    _currentPersistentFlashes.Add(goo.GetComponent<TileFlash>());

                    MatchTile tile = MatchManager.instance.getTile(new Vector2(i, j));
                    if (tile != null)
                    {
                        // Persistent flashes call onObserved on the tiles they cover, while
                        // activateFlash calls onFlashObserved.
                        tile.onObserved();
                    }
                }
            }
        }
    }

    public virtual void endPersistentFlash()
    {
        _doingPersistentFlash = false;
        foreach (TileFlash flash in _currentPersistentFlashes)
        {
            flash.beginDestruct();
        }
        _currentPersistentFlashes.Clear();
    }

    public virtual void activateFlash()
    {
        if (MatchManager.instance.enemy == null)
        {
            return;
        }

        int distx = (int)Mathf.Abs(_gridPos.x - MatchManager.instance.enemy.gridPos.x);
        int disty = (int)Mathf.Abs(_gridPos.y - MatchManager.instance.enemy.gridPos.y);
        // Same diamond as startPersistentFlash, but the flashes are one-shot and not tracked.
        int dist = distx + disty;
        
        for (int i = 0; i < MatchManager.instance.gridWidth; i++)
        {
            for (int j = 0; j < MatchManager.instance.gridHeight; j++)
            {
                distx = (int)Mathf.Abs(_gridPos.x - i);
                disty = (int)Mathf.Abs(_gridPos.y - j);
                
                if (dist == distx + disty)
                {
                    Vector2 spawnPos = MatchManager.instance.toActualCoord(new Vector2(i,j));
                    Vector2 spawnPos2 = MatchManager.instance.transform.TransformPoint(spawnPos);
                    Instantiate(flashPrefab,
                                new Vector3(spawnPos2.x, spawnPos2.y, flashPrefab.transform.position.z),
                                Quaternion.identity);

                    MatchTile tile = MatchManager.instance.getTile(new Vector2(i, j));
                    if (tile != null)
                    {
                        tile.onFlashObserved();
                    }
                }
            }
        }
    }

    public override void Update()
    {
        base.Update();

        // While a visible clue is held or pushed during swapping, it shows the cached distance
        // inside the tile's bounds and "?" outside them.
        if ((_tileHeld || _tileMovedByOtherTile) &&
            clueText != null &&
            clueIsVisible() &&
            MatchManager.instance.currentState == MatchManager.GameState.SWAPPING_STATE)
        {
            if (inTileBounds())
            {
                clueText.text = _lastDist.ToString();
            }
            else
            {
                clueText.text = "?";
            }

            clueText.Commit();
        }
        
        // Clicking is disabled while the clue shows or while there is no enemy.
        if (clueIsVisible() ||
            MatchManager.instance.enemy == null)
        {
            canClick = false;
        }
        else
        {
            canClick = true;
        }

        checkHeldDownTutorial();
    }

    protected virtual void checkHeldDownTutorial()
    {
        if (_clickMeActive &&
            _doingPersistentFlash &&
            _persistentFlashCounter > 0.0f)
        {
            // The 0.5 s countdown runs only while the hint is active and the persistent flash is
            // on, so releasing the tile pauses it. startPersistentFlash resets it, so the
            // countdown measures one continuous hold.
            _persistentFlashCounter -= Time.deltaTime;
            if (_persistentFlashCounter <= 0.0f)
            {
                PersistentHubManager.instance.tutotrialSeen("computerSecondClicked");
            }
        }
    }

    public override void performTurn()
    {
        // The clue is switched on before clueIsVisible is checked, so the distance is written in
        // the same turn the clue appears.
        if (_activateClueNextTurn)
        {
            activateClue();
            _activateClueNextTurn = false;
        }

        if (_activateFlashNextTurn)
        {
            activateFlash();
            _activateFlashNextTurn = false;
        }

        if (clueIsVisible())
        {
            updateClueText();
        }
        
        base.performTurn();
    }

    public override void tileDown()
    {
        if (clueText != null)
        {
            // The clue text moves 0.1875 right and down with the press. tileUp takes the same
            // offset back only when _tileHeld is set, which it checks before base.tileUp runs.
            clueText.transform.localPosition = clueText.transform.localPosition + new Vector3(0.1875f, -0.1875f, 0.0f);
        }

        base.tileDown();
        
        if (MatchManager.instance.enemy != null &&
            clueIsVisible())
        {
            startPersistentFlash();
        }
    }

    public override void tileUp()
    {
        if (_tileHeld && clueText != null)
        {
            clueText.transform.localPosition = clueText.transform.localPosition - new Vector3(0.1875f, -0.1875f, 0.0f);
        }

        base.tileUp();

        if (MatchManager.instance.enemy != null &&
            clueIsVisible())
        {
            endPersistentFlash();
        }
    }
}

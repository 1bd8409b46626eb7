/*
 * Drives a compass tile on the match grid that points an arrow toward the current enemy and
 * flashes the tiles lying in that direction. updateClueText works out the direction from the
 * enemy's grid position relative to this tile, then rotates the arrow to match. activateClue shows
 * the arrow and calls activateFlash, which refreshes the direction again before spawning one-shot
 * flashes over the row, column or quadrant beyond this tile. startPersistentFlash spawns lasting
 * flashes along the stored direction and arms a countdown. checkHeldDownTutorial runs that
 * countdown down by Time.deltaTime and records the hold-down tutorial as seen when it ends.
 * Pressing and releasing the tile nudges the arrow sprite, and Update greys the arrow while a
 * moved tile is outside its bounds during swapping.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchCompassNode : MatchComputerNode
{
    /// <summary>
    /// Arrow child whose Z rotation shows the chosen direction. Its active state is also the
    /// visibility test in clueIsVisible and the gate for the rotation write in updateClueText.
    /// </summary>
    public Transform arrowSprite;

    /// <summary>
    /// Last chosen direction, kept between calls so the arrow stays put while it still points
    /// toward the enemy. startPersistentFlash reads it as it is, without refreshing it first.
    /// </summary>
    protected MatchPiece.Dir _currentArrowDir;

    /// <summary>
    /// Z angle in degrees applied to the arrow, counterclockwise from pointing right: RIGHT is 0,
    /// UP is 90, LEFT is 180 and DOWN is -90.
    /// </summary>
    protected float _targetAngle;
    protected float _leftOffset;
    protected float _rightOffset;
    public float rotateSpeed = 180;
    protected bool _rotatingRight;

    /// <summary>
    /// The click-me prompt stays offered until "compassSecondClicked" is recorded, which
    /// checkHeldDownTutorial does when the persistent flash countdown runs out. It is also
    /// suppressed while the first-battle tutorial is active.
    /// </summary>
    protected override bool shouldShowClickMe()
    {
        return !PersistentHubManager.instance.haveSeenTutorial("compassSecondClicked") && !FlowerFirstBattleTutorial.firstBattleActive;
    }

    public override void updateClueText()
    {
        // With an enemy present the arrow tint is reset to white, undoing the grey Update may have
        // applied. With no enemy the arrow is hidden by the else branch instead of being rotated.
        if (MatchManager.instance.enemy != null)
        {
            (arrowSprite.renderer as SpriteRenderer).color = Color.white;

            MatchPiece currentEnemy = MatchManager.instance.enemy;
            bool currentDirCorrect = false;
            // Only the four straight directions are candidates, one for each axis on which the
            // enemy is strictly ahead of this tile. Example: compass at (2,2) and enemy at (4,5)
            // gives UP and RIGHT. If the arrow already shows RIGHT it is kept; otherwise one of
            // the two is picked at random.
            List<MatchPiece.Dir> possibleDirs = new List<MatchPiece.Dir>();
            if (currentEnemy.gridPos.y > _gridPos.y)
            {
                possibleDirs.Add(MatchPiece.Dir.UP);
                if (_currentArrowDir == MatchPiece.Dir.UP)
                    currentDirCorrect = true;
            }
            if (currentEnemy.gridPos.x > _gridPos.x)
            {
                possibleDirs.Add(MatchPiece.Dir.RIGHT);
                if (_currentArrowDir == MatchPiece.Dir.RIGHT)
                    currentDirCorrect = true;
            }
            if (currentEnemy.gridPos.y < _gridPos.y)
            {
                possibleDirs.Add(MatchPiece.Dir.DOWN);
                if (_currentArrowDir == MatchPiece.Dir.DOWN)
                    currentDirCorrect = true;
            }
            if (currentEnemy.gridPos.x < _gridPos.x)
            {
                possibleDirs.Add(MatchPiece.Dir.LEFT);
                if (_currentArrowDir == MatchPiece.Dir.LEFT)
                    currentDirCorrect = true;
            }
            // When the enemy sits on this tile the list is empty, so the previous direction stays.
            // A direction that is still valid is never re-rolled, so repeated calls do not flip
            // the arrow between two correct answers.
            if (!currentDirCorrect && possibleDirs.Count > 0)
            {
                _currentArrowDir = possibleDirs.getRandom();
            }

            // The rotation is written only while the arrow is shown. This is why activateClue
            // activates the arrow before calling activateFlash, whose updateClueText call then
            // sets the angle.
            if (arrowSprite.gameObject.activeInHierarchy)
            {
                switch (_currentArrowDir)
                {
                    case MatchPiece.Dir.UP:
                        _targetAngle = 90;
                        _leftOffset = 0;
                        _rightOffset = 0;
                        break;
                    // Diagonals sit halfway between the neighbouring straight angles. The
                    // candidate list above never yields a diagonal, and a stored diagonal is
                    // replaced whenever that list is non-empty.
                    case MatchPiece.Dir.UPRIGHT:
                        _targetAngle = 45;
                        _leftOffset = 40f;
                        _rightOffset = -40f;
                        break;
                    case MatchPiece.Dir.RIGHT:
                        _targetAngle = 0;
                        _leftOffset = 0;
                        _rightOffset = 0;
                        break;
                    case MatchPiece.Dir.DOWNRIGHT:
                        _targetAngle = -45;
                        _leftOffset = 40f;
                        _rightOffset = -40f;
                        break;
                    case MatchPiece.Dir.DOWN:
                        _targetAngle = -90;
                        _leftOffset = 0;
                        _rightOffset = 0;
                        break;
                    case MatchPiece.Dir.DOWNLEFT:
                        _targetAngle = -135;
                        _leftOffset = 40f;
                        _rightOffset = -40f;
                        break;
                    case MatchPiece.Dir.LEFT:
                        _targetAngle = 180;
                        _leftOffset = 0;
                        _rightOffset = 0;
                        break;
                    case MatchPiece.Dir.UPLEFT:
                        _targetAngle = 135;
                        _leftOffset = 40f;
                        _rightOffset = -40f;
                        break;
                }
                // The rotation is applied at once from _targetAngle about Z, with X and Y left at
                // zero.
                arrowSprite.localRotation = Quaternion.Euler(0, 0, _targetAngle);
            }
        }
        else
        {
            // Hiding the arrow here also makes clueIsVisible report false, unless a clue is queued
            // for next turn.
            arrowSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only hides the arrow. _currentArrowDir is kept, so a later activation keeps the same
    /// direction if it is still valid.
    /// </summary>
    public override void deactivateClue()
    {
        arrowSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes the direction first so the flashed tiles always match the arrow shown.
    /// </summary>
    public override void activateFlash()
    {
        updateClueText();

        // When there is no enemy or it is on this very tile there is no direction to flash.
        if (MatchManager.instance.enemy == null || MatchManager.instance.enemy.gridPos == _gridPos)
            return;

        // Each case walks the tiles strictly beyond this tile up to the grid edge. A straight
        // direction covers the rest of this row or column. A diagonal covers the whole quadrant
        // rectangle, leaving out this tile's own row and column. Example: on a 6 by 6 grid with
        // the compass at (2,2), RIGHT flashes x = 3, 4 and 5 in row 2, while UPRIGHT flashes the 3
        // by 3 block with x and y from 3 to 5.
        switch (_currentArrowDir)
        {
            case MatchPiece.Dir.UP:
                for (int y = (int)_gridPos.y + 1; y < MatchManager.instance.gridHeight; y++)
                {
                    // Grid coordinates go through toActualCoord into the manager's local space,
                    // and TransformPoint then takes them to world space. The z comes from the
                    // flash prefab, so each flash keeps the prefab's depth.
                    Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(_gridPos.x, y));
                    Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                    Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                    Instantiate(flashPrefab, flashActualPos, Quaternion.identity);
                    // A flash is spawned even where getTile returns null; only the observe
                    // callback is skipped for that cell.
                    MatchTile tile = MatchManager.instance.getTile(new Vector2(_gridPos.x, y));
                    if (tile != null)
                        tile.onFlashObserved();
                }
                break;
            case MatchPiece.Dir.UPRIGHT:
                for (int x = (int)_gridPos.x + 1; x < MatchManager.instance.gridWidth; x++)
                {
                    for (int y = (int)_gridPos.y + 1; y < MatchManager.instance.gridHeight; y++)
                    {
                        Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, y));
                        Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                        Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                        Instantiate(flashPrefab, flashActualPos, Quaternion.identity);
                        MatchTile tile = MatchManager.instance.getTile(new Vector2(x, y));
                        if (tile != null)
                            tile.onFlashObserved();
                    }
                }
                break;
            case MatchPiece.Dir.RIGHT:
                for (int x = (int)_gridPos.x + 1; x < MatchManager.instance.gridWidth; x++)
                {
                    Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, _gridPos.y));
                    Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                    Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                    Instantiate(flashPrefab, flashActualPos, Quaternion.identity);
                    MatchTile tile = MatchManager.instance.getTile(new Vector2(x, _gridPos.y));
                    if (tile != null)
                        tile.onFlashObserved();
                }
                break;
            case MatchPiece.Dir.DOWNRIGHT:
                for (int x = (int)_gridPos.x + 1; x < MatchManager.instance.gridWidth; x++)
                {
                    for (int y = (int)_gridPos.y - 1; y >= 0; y--)
                    {
                        Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, y));
                        Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                        Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                        Instantiate(flashPrefab, flashActualPos, Quaternion.identity);
                        MatchTile tile = MatchManager.instance.getTile(new Vector2(x, y));
                        if (tile != null)
                            tile.onFlashObserved();
                    }
                }
                break;
            case MatchPiece.Dir.DOWN:
                for (int y = (int)_gridPos.y - 1; y >= 0; y--)
                {
                    Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(_gridPos.x, y));
                    Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                    Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                    Instantiate(flashPrefab, flashActualPos, Quaternion.identity);
                    MatchTile tile = MatchManager.instance.getTile(new Vector2(_gridPos.x, y));
                    if (tile != null)
                        tile.onFlashObserved();
                }
                break;
            case MatchPiece.Dir.DOWNLEFT:
                for (int x = (int)_gridPos.x - 1; x >= 0; x--)
                {
                    for (int y = (int)_gridPos.y - 1; y >= 0; y--)
                    {
                        Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, y));
                        Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                        Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                        Instantiate(flashPrefab, flashActualPos, Quaternion.identity);
                        MatchTile tile = MatchManager.instance.getTile(new Vector2(x, y));
                        if (tile != null)
                            tile.onFlashObserved();
                    }
                }
                break;
            case MatchPiece.Dir.LEFT:
                for (int x = (int)_gridPos.x - 1; x >= 0; x--)
                {
                    Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, _gridPos.y));
                    Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                    Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                    Instantiate(flashPrefab, flashActualPos, Quaternion.identity);
                    MatchTile tile = MatchManager.instance.getTile(new Vector2(x, _gridPos.y));
                    if (tile != null)
                        tile.onFlashObserved();
                }
                break;
            case MatchPiece.Dir.UPLEFT:
                for (int x = (int)_gridPos.x - 1; x >= 0; x--)
                {
                    for (int y = (int)_gridPos.y + 1; y < MatchManager.instance.gridHeight; y++)
                    {
                        Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, y));
                        Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                        Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                        Instantiate(flashPrefab, flashActualPos, Quaternion.identity);
                        MatchTile tile = MatchManager.instance.getTile(new Vector2(x, y));
                        if (tile != null)
                            tile.onFlashObserved();
                    }
                }
                break;

        }
    }

    public override void startPersistentFlash()
    {
        // Unlike activateFlash, this does not refresh the direction first, so it flashes along
        // whatever _currentArrowDir holds. It spawns nothing when the enemy is on this tile.
        if (MatchManager.instance.enemy.gridPos == _gridPos)
            return;

        // Setting the flag and the counter here arms checkHeldDownTutorial, which can only count
        // down while _doingPersistentFlash is true and the counter is above zero.
        _doingPersistentFlash = true;
        _persistentFlashCounter = _persistentFlashTutorialTime;

        switch (_currentArrowDir)
        {
            case MatchPiece.Dir.UP:
                for (int y = (int)_gridPos.y + 1; y < MatchManager.instance.gridHeight; y++)
                {
                    Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(_gridPos.x, y));
                    Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                    Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                    // Covers the same tiles and world positions as activateFlash, with z still
                    // taken from flashPrefab. Each spawned TileFlash is collected in
                    // _currentPersistentFlashes, and tiles receive onObserved rather than
                    // onFlashObserved.
                    GameObject flashObj = Instantiate(persistentFlashPrefab, flashActualPos, Quaternion.identity) as GameObject;
                    _currentPersistentFlashes.Add(flashObj.GetComponent<TileFlash>());
                    MatchTile tile = MatchManager.instance.getTile(new Vector2(_gridPos.x, y));
                    if (tile != null)
                        tile.onObserved();
                }
                break;
            case MatchPiece.Dir.UPRIGHT:
                for (int x = (int)_gridPos.x + 1; x < MatchManager.instance.gridWidth; x++)
                {
                    for (int y = (int)_gridPos.y + 1; y < MatchManager.instance.gridHeight; y++)
                    {
                        Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, y));
                        Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                        Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                        GameObject flashObj = Instantiate(persistentFlashPrefab, flashActualPos, Quaternion.identity) as GameObject;
                        _currentPersistentFlashes.Add(flashObj.GetComponent<TileFlash>());
                        MatchTile tile = MatchManager.instance.getTile(new Vector2(x, y));
                        if (tile != null)
                            tile.onObserved();
                    }
                }
                break;
            case MatchPiece.Dir.RIGHT:
                for (int x = (int)_gridPos.x + 1; x < MatchManager.instance.gridWidth; x++)
                {
                    Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, _gridPos.y));
                    Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                    Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                    GameObject flashObj = Instantiate(persistentFlashPrefab, flashActualPos, Quaternion.identity) as GameObject;
                    _currentPersistentFlashes.Add(flashObj.GetComponent<TileFlash>());
                    MatchTile tile = MatchManager.instance.getTile(new Vector2(x, _gridPos.y));
                    if (tile != null)
                        tile.onObserved();
                }
                break;
            case MatchPiece.Dir.DOWNRIGHT:
                for (int x = (int)_gridPos.x + 1; x < MatchManager.instance.gridWidth; x++)
                {
                    for (int y = (int)_gridPos.y - 1; y >= 0; y--)
                    {
                        Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, y));
                        Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                        Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                        GameObject flashObj = Instantiate(persistentFlashPrefab, flashActualPos, Quaternion.identity) as GameObject;
                        _currentPersistentFlashes.Add(flashObj.GetComponent<TileFlash>());
                        MatchTile tile = MatchManager.instance.getTile(new Vector2(x, y));
                        if (tile != null)
                            tile.onObserved();
                    }
                }
                break;
            case MatchPiece.Dir.DOWN:
                for (int y = (int)_gridPos.y - 1; y >= 0; y--)
                {
                    Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(_gridPos.x, y));
                    Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                    Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                    GameObject flashObj = Instantiate(persistentFlashPrefab, flashActualPos, Quaternion.identity) as GameObject;
                    _currentPersistentFlashes.Add(flashObj.GetComponent<TileFlash>());
                    MatchTile tile = MatchManager.instance.getTile(new Vector2(_gridPos.x, y));
                    if (tile != null)
                        tile.onObserved();
                }
                break;
            case MatchPiece.Dir.DOWNLEFT:
                for (int x = (int)_gridPos.x - 1; x >= 0; x--)
                {
                    for (int y = (int)_gridPos.y - 1; y >= 0; y--)
                    {
                        Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, y));
                        Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                        Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                        GameObject flashObj = Instantiate(persistentFlashPrefab, flashActualPos, Quaternion.identity) as GameObject;
                        _currentPersistentFlashes.Add(flashObj.GetComponent<TileFlash>());
                        MatchTile tile = MatchManager.instance.getTile(new Vector2(x, y));
                        if (tile != null)
                            tile.onObserved();
                    }
                }
                break;
            case MatchPiece.Dir.LEFT:
                for (int x = (int)_gridPos.x - 1; x >= 0; x--)
                {
                    Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, _gridPos.y));
                    Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                    Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                    GameObject flashObj = Instantiate(persistentFlashPrefab, flashActualPos, Quaternion.identity) as GameObject;
                    _currentPersistentFlashes.Add(flashObj.GetComponent<TileFlash>());
                    MatchTile tile = MatchManager.instance.getTile(new Vector2(x, _gridPos.y));
                    if (tile != null)
                        tile.onObserved();
                }
                break;
            case MatchPiece.Dir.UPLEFT:
                for (int x = (int)_gridPos.x - 1; x >= 0; x--)
                {
                    for (int y = (int)_gridPos.y + 1; y < MatchManager.instance.gridHeight; y++)
                    {
                        Vector2 flashCoord = MatchManager.instance.toActualCoord(new Vector2(x, y));
                        Vector2 flashPos = MatchManager.instance.transform.TransformPoint(flashCoord);
                        Vector3 flashActualPos = new Vector3(flashPos.x, flashPos.y, flashPrefab.transform.position.z);
                        GameObject flashObj = Instantiate(persistentFlashPrefab, flashActualPos, Quaternion.identity) as GameObject;
                        _currentPersistentFlashes.Add(flashObj.GetComponent<TileFlash>());
                        MatchTile tile = MatchManager.instance.getTile(new Vector2(x, y));
                        if (tile != null)
                            tile.onObserved();
                    }
                }
                break;

        }
    }

    public override void tileDown()
    {
        base.tileDown();
        // Moves the arrow by (+0.1875, -0.1875) along with the pressed tile. tileUp subtracts the
        // same vector.
        arrowSprite.transform.localPosition += new Vector3(0.1875f, -0.1875f, 0);
    }
    public override void tileUp()
    {
        // The undo runs only while _tileHeld is set, and it is checked before base.tileUp runs.
        // Without this check, a release with no matching press would shift the arrow by the offset
        // each time.
        if (_tileHeld)
        {
            arrowSprite.transform.localPosition -= new Vector3(0.1875f, -0.1875f, 0);
        }
        base.tileUp();
    }

    public override void activateTile()
    {
        base.activateTile();
        // Only the big compass with its prompt showing changes the prompt. Before the hold
        // tutorial is seen, every text mesh under the prompt is rewritten to "Hold\nDown!" and
        // tinted. Commit is called so tk2d rebuilds the mesh with the new text.
        if (matchType == MatchTile.MatchType.BigCompass && _clickMeActive)
        {
            if (!PersistentHubManager.instance.haveSeenTutorial("compassSecondClicked"))
            {
                clickMeObj.GetComponent<tk2dTextMesh>().color = holdDownColor;
                foreach (tk2dTextMesh text in clickMeObj.GetComponentsInChildren<tk2dTextMesh>())
                {
                    text.text = "Hold\nDown!";
                    text.Commit();
                }
            }
            // The first-click tutorial is recorded whether or not the hold text was shown.
            PersistentHubManager.instance.tutotrialSeen("compassClicked");
        }
    }

    public override void activateClue()
    {
        // The sound plays on every activation, even when there is no enemy.
        audio.Play();

        // The tutorial is told only when one exists, at least one action has been taken and an
        // enemy is present. xDiff plus yDiff is the grid distance, which is zero only when the
        // enemy sits on this tile. That is the same case in which activateFlash returns without
        // flashing.
        if (Tutorial.instance != null && MatchManager.instance.actions > 0 && MatchManager.instance.enemy != null)
        {
            int xDiff = (int)Mathf.Abs(_gridPos.x - MatchManager.instance.enemy.gridPos.x);
            int yDiff = (int)Mathf.Abs(_gridPos.y - MatchManager.instance.enemy.gridPos.y);

            if (xDiff + yDiff != 0)
                Tutorial.instance.onCompassTileActivated();
        }


        // The arrow must be active before activateFlash. Only then does the activeInHierarchy
        // check in updateClueText pass, so the arrow's rotation matches the flashed tiles.
        arrowSprite.gameObject.SetActive(true);
        activateFlash();
    }

    public override bool clueIsVisible()
    {
        // Also counts as visible when a clue is queued through _activateClueNextTurn, even though
        // the arrow is still hidden.
        return arrowSprite.gameObject.activeInHierarchy || _activateClueNextTurn;
    }

    public override void Update()
    {
        base.Update();
        // Tinting applies only while this tile is held or pushed by another tile, in the swapping
        // state, with the clue visible. The arrow is white inside the tile bounds and opaque
        // half-grey outside them. Nothing here restores white once these conditions end;
        // updateClueText does that.
        if (_tileHeld || _tileMovedByOtherTile)
        {
            if (arrowSprite != null && clueIsVisible() && MatchManager.instance.currentState == MatchManager.GameState.SWAPPING_STATE)
            {
                if (inTileBounds())
                {
                    (arrowSprite.renderer as SpriteRenderer).color = Color.white;
                }
                else
                {
                    (arrowSprite.renderer as SpriteRenderer).color = new Color(0.5f, 0.5f, 0.5f, 1f);
                }
            }
        }
    }

    protected override void checkHeldDownTutorial()
    {
        // The countdown runs only while the prompt is active and a persistent flash has started.
        // Because the counter must be above zero, the tutorial is recorded once per
        // startPersistentFlash call. Example: with a tutorial time of 2 and a deltaTime of 0.5,
        // the fourth call brings the counter to 0 and records it.
        if (_clickMeActive && _doingPersistentFlash && _persistentFlashCounter > 0)
        {
            _persistentFlashCounter -= Time.deltaTime;
            if (_persistentFlashCounter <= 0)
            {
                PersistentHubManager.instance.tutotrialSeen("compassSecondClicked");
            }
        }
    }

    /// <summary>
    /// Empty virtual hook that does nothing here; derived classes may override it.
    /// </summary>
    virtual protected void updateArrow()
    {

    }
}

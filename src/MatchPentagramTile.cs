/*
 * A spell tile that consumes three tiles around it: the one above it and the ones diagonally
 * below-left and below-right. Clicking it on the grid's outer border only plays a nothing sound;
 * otherwise activation queues the spell, and the next performTurn casts it. The cast kills the
 * targets by match and, when all three exist, picks a reward by their shared matchType: an
 * upgraded tile above, compass tiles in the three cells, extra actions, a 3x3 clear, or money.
 * Other results leave a spam tile above, unless an Ink tile was on top. Every cast that gets past
 * the border check ends with a magic circle, a small screen shake and the enemy turn.
 */
using UnityEngine;

public class MatchPentagramTile : MatchTile
{
    public GameObject spamTile;
    public GameObject invincibleBombTile;
    public GameObject chargedBatteryTile;
    public GameObject invincibleBigBombTile;
    public GameObject invincibleBiggestBombTile;
    public GameObject apeBombTile;
    public GameObject compassTile;
    public GameObject bigCompassTile;
    public GameObject zapPrefab;
    public AudioClip spellActivatedSound;
    public AudioClip cashSound;
    
    public GameObject magicCirclePrefab;

    /// <summary>
    /// Queued by activateTile and consumed by the next performTurn.
    /// </summary>
    protected bool _activateSpellNextTurn;

    public override void tileClicked()
    {
        // The spell reads the cells above, below-left and below-right, so a tile on any outer row
        // or column can't cast; on a 6-wide grid this rules out x = 0 and x = 5.
        if (_gridPos.x == 0.0f || 
            _gridPos.y == 0.0f ||
            _gridPos.x == (MatchManager.instance.gridWidth - 1) ||
            _gridPos.y == (MatchManager.instance.gridHeight - 1))
        {
            MatchManager.instance.playNothingSound();
        }
        else
        {
            base.tileClicked();
        }
    }

    public override void performTurn()
    {
        if (_activateSpellNextTurn)
        {
            activateSpell();
            _activateSpellNextTurn = false;
        }
    }

    public void activateSpell()
    {
        // The border check is repeated at cast time and returns before any tile is consumed.
        if (_gridPos.x == 0.0f ||
            _gridPos.y == 0.0f ||
            _gridPos.x == (MatchManager.instance.gridWidth - 1) ||
            _gridPos.y == (MatchManager.instance.gridHeight - 1))
        {
            MatchManager.instance.playNothingSound();
            return;
        }

        GlobalAudio.instance.audio.PlayOneShot(spellActivatedSound);

        // The targets form a triangle: top is (x, y+1), rightSide is (x+1, y-1) and leftSide is
        // (x-1, y-1). From (3,3), that gives (3,4), (4,2) and (2,2). Any of them may be null.
        MatchTile top = MatchManager.instance.getTile(new Vector2(_gridPos.x, _gridPos.y + 1.0f));
        MatchTile rightSide = MatchManager.instance.getTile(new Vector2(_gridPos.x + 1.0f, _gridPos.y - 1.0f));
        MatchTile leftSide = MatchManager.instance.getTile(new Vector2(_gridPos.x - 1.0f, _gridPos.y - 1.0f));

        // Local position of the cell above; single-tile rewards and spam spawn here.
        Vector2 actualCoord = MatchManager.instance.toActualCoord(new Vector2(_gridPos.x, _gridPos.y + 1.0f));

        // The board is flagged as moving before the tiles die; MatchIceTile refuses clicks while
        // this flag is set.
        MatchManager.instance.movingTiles = true;
        if (leftSide != null)
        {
            // Before dieByMatch, each side tile's spriteTarget is set to its offset toward the
            // cell above; the top tile gets none.
            Vector2 moveAwayDir = actualCoord - (Vector2)leftSide.transform.localPosition;
            leftSide.spriteTarget = moveAwayDir;
            leftSide.dieByMatch();
        }

        if (rightSide != null)
        {
            Vector2 moveAwayDir = actualCoord - (Vector2)rightSide.transform.localPosition;
            rightSide.spriteTarget = moveAwayDir;
            rightSide.dieByMatch();
        }

        if (top != null)
        {
            top.dieByMatch();
        }

        //spell activated,
        if (top != null &&
            rightSide != null &&
            leftSide != null)
        {
            // A reward needs all three targets, already killed above, and is chosen by their
            // shared matchType, with the first matching branch winning. If any target is missing,
            // spam still spawns above even though the existing targets were killed.
            if (top.matchType == MatchType.Frag &&
                leftSide.matchType == MatchType.Frag &&
                rightSide.matchType == MatchType.Frag)
            {
                spawnTileOnPos(actualCoord, invincibleBombTile);
            }
            else if (top.matchType == MatchType.BigFrag &&
                     leftSide.matchType == MatchType.BigFrag &&
                     rightSide.matchType == MatchType.BigFrag)
            {
                spawnTileOnPos(actualCoord, invincibleBigBombTile); 
            }
            else if (top.matchType == MatchType.BiggestFrag &&
                     leftSide.matchType == MatchType.BiggestFrag &&
                     rightSide.matchType == MatchType.BiggestFrag)
            {
                spawnTileOnPos(actualCoord, invincibleBiggestBombTile);
            }
            else if (top.matchType == MatchType.Battery &&
                     leftSide.matchType == MatchType.Battery &&
                     rightSide.matchType == MatchType.Battery)
            {
                spawnTileOnPos(actualCoord, chargedBatteryTile);
            }
            else if (top.matchType == MatchType.Compass &&
                     leftSide.matchType == MatchType.Compass &&
                     rightSide.matchType == MatchType.Compass)
            {
                // For compasses, the side targets are reset to zero and a compass tile is spawned
                // in each of the three consumed cells, not only above.
                leftSide.spriteTarget = Vector2.zero;
                rightSide.spriteTarget = Vector2.zero;
                spawnTileOnPos(MatchManager.instance.toActualCoord(leftSide.gridPos), compassTile);
                spawnTileOnPos(MatchManager.instance.toActualCoord(rightSide.gridPos), compassTile);
                spawnTileOnPos(MatchManager.instance.toActualCoord(top.gridPos), compassTile);
            }
            else if (top.matchType == MatchType.BigCompass &&
                     leftSide.matchType == MatchType.BigCompass &&
                     rightSide.matchType == MatchType.BigCompass)
            {
                leftSide.spriteTarget = Vector2.zero;
                rightSide.spriteTarget = Vector2.zero;
                spawnTileOnPos(MatchManager.instance.toActualCoord(leftSide.gridPos), bigCompassTile);
                spawnTileOnPos(MatchManager.instance.toActualCoord(rightSide.gridPos), bigCompassTile);
                spawnTileOnPos(MatchManager.instance.toActualCoord(top.gridPos), bigCompassTile);
            }
            else if (top.matchType == MatchType.BiggestCompass &&
                     leftSide.matchType == MatchType.BiggestCompass &&
                     rightSide.matchType == MatchType.BiggestCompass)
            {
                //gains actions
                int actionGain = 8;
                // Eight actions are added, and a fly text reading "+8 Cyc" starts at this tile and
                // flies to the actions display.
                MatchManager.instance.actions += actionGain;
                GameObject actionGainText = Instantiate(MatchManager.instance.actionGainFlyTextPrefab) as GameObject;
                Vector2 worldPos = MatchManager.instance.transform.TransformPoint(new Vector2(x, y));
                FlyText flyActionText = actionGainText.GetComponent<FlyText>();
                actionGainText.transform.position = new Vector3(worldPos.x, worldPos.y, actionGainText.transform.position.z);
                flyActionText.target = MatchManager.instance.actionsText.gameObject;
                flyActionText.setText(string.Format("+{0} Cyc", actionGain));
            }
            else if (top.matchType == MatchType.Garbage &&
                     leftSide.matchType == MatchType.Garbage &&
                     rightSide.matchType == MatchType.Garbage)
            {
                // Clears the 3x3 block around this tile; empty cells are skipped.
                for (int i = (int)_gridPos.x - 1; i <= (int)_gridPos.x + 1; i++)
                {
                    for(int j = (int)_gridPos.y - 1; j <= (int)_gridPos.y + 1; j++)
                    {
                        MatchTile tile = MatchManager.instance.getTile(new Vector2(i, j));
                        if (tile == null)
                        {
                            continue;
                        }
                        // Each tile in the block gets a spriteTarget pointing from it toward this
                        // tile before it dies.
                        Vector2 trueCoord = new Vector2(x, y);
                        Vector2 awayDir = trueCoord - (Vector2)tile.transform.localPosition;
                        tile.spriteTarget = awayDir;
                        tile.dieByMatch();
                    }
                }
            }
            else if (top.matchType == MatchType.Treasure &&
                     leftSide.matchType == MatchType.Treasure &&
                     rightSide.matchType == MatchType.Treasure)
            {
                int cashEarned = 50;

                // Fifty money is added, shown as "+$50" flying to the money display, together with
                // the cash sound.
                MatchManager.instance.money += cashEarned;

                GameObject cashGainText = Instantiate(MatchManager.instance.moneyGainFlyTextPrefab) as GameObject;
                Vector2 worldPos = MatchManager.instance.transform.TransformPoint(new Vector2(x, y));
                FlyText flyMoneyText = cashGainText.GetComponent<FlyText>();
                cashGainText.transform.position = new Vector3(worldPos.x, worldPos.y, cashGainText.transform.position.z);
                flyMoneyText.target = MatchManager.instance.moneyText.gameObject;
                flyMoneyText.setText(string.Format("+${0}", cashEarned));

                GlobalAudio.instance.audio.PlayOneShot(cashSound);
            }
            else if (top.matchType != MatchType.Ink)
            {
                // A mixed or unlisted triple leaves spam above; when the top tile is Ink, nothing
                // spawns.
                spawnTileOnPos(actualCoord, spamTile);
            }
        }
        else
        {
            //spell fizzles
            spawnTileOnPos(actualCoord, spamTile);
        }

        // The circle is placed one unit lower in z than the tile.
        GameObject magicCircle = Instantiate(magicCirclePrefab, transform.position - Vector3.forward, Quaternion.identity) as GameObject;
        magicCircle.GetComponent<GlitchSprite>().doGlitchInAndOut(true);
        Camera.main.GetComponent<ScreenShake>().smallShake();
        MatchManager.instance.movingTiles = true;
        MatchManager.instance.startEnemyTurn();
    }

    /// <summary>
    /// Mirrors MatchFragTile's explosion spawn: the new piece is parented to the grid and placed
    /// through x and y in grid space, and init runs before addToCurrentGrid.
    /// </summary>
    protected void spawnTileOnPos(Vector2 actualPos, GameObject tileToSpawn)
    {
        GameObject tile = Instantiate(tileToSpawn) as GameObject;
        tile.transform.parent = MatchManager.instance.transform;
        tile.transform.localScale = Vector3.one;

        MatchPiece tilePiece = tile.GetComponent<MatchPiece>();
        tilePiece.x = actualPos.x;
        tilePiece.y = actualPos.y;
        tilePiece.init();
        MatchManager.instance.addToCurrentGrid(tilePiece);
    }

    public override void activateTile()
    {
        // Activation only queues the spell; the tiles are consumed on the next performTurn.
        _activateSpellNextTurn = true;
    }
}

/*
 * A bomb tile that explodes when clicked, or that is lit by fire in a neighbouring cell and
 * explodes later. In performTurn, a FIRE_TYPE piece next to an unlit tile sets _lit and starts a
 * countdown of litTime seconds, which Update decreases. While the countdown runs, the tile reports
 * it is not ready for a turn and tints toward pink. Once the countdown ends, the next performTurn
 * spawns an explosion piece on the tile's cell and removes the tile.
 */
using UnityEngine;

public class MatchFragTile : MatchTile
{
    public GameObject explosionPrefab;
    public bool disposable;
    
    protected bool _lit;
    protected float _litCounter;

    public float litTime = 0.3f;

    protected override bool shouldShowClickMe()
    {
        return !PersistentHubManager.instance.haveSeenTutorial("battleComplete");
    }

    public override void init()
    {
        base.init();
        _type = _type | MatchPiece.FRAG_TYPE;
        // The tile is also flagged as a source that destroys enemies, in addition to the frag bit.
        _type = _type | MatchPiece.ENEMY_DESTROYER_SOURCE_TYPE;
    }

    public override bool isFire()
    {
        return _lit;
    }

    public override bool isTurnReady()
    {
        // A lit tile holds back its turn until the countdown ends; with litTime 0.3, that is about
        // 0.3 s after lighting.
        return base.isTurnReady() && (!_lit || _litCounter <= 0.0f);
    }

    public override void updateColor()
    {
        if (_lit)
        {
            _spriteRender.color = Color.Lerp(_spriteRender.color, (new Color32(255, 80, 179, 255)), Time.deltaTime * 2.0f);
        }
        else
        {
            base.updateColor();
        }
    }

    public override void Update()
    {
        base.Update();

        if (_lit &&
            _litCounter > 0.0f)
        {
            _litCounter -= Time.deltaTime;
        }
    }

    public override void performTurn()
    {
        if (_lit &&
            _litCounter <= 0.0f)
        {
            doExplosion();            
        }
        else if (!_lit)
        {
            bool lightIt = false;
            
            // Checks the neighbouring cell in each of allDirs, skipping cells that are off the
            // grid.
            foreach (Dir direction in allDirs)
            {
                Vector2 newPoint = pointFromDir(_gridPos, direction);
                
                if (!MatchManager.instance.inGrid(newPoint))
                {
                    continue;
                }
                foreach (MatchPiece crossover in MatchManager.instance.currentGridInhabitants(newPoint))
                {
                    // Explosions and flames are fire, so blasts chain from bomb to bomb.
                    if (crossover.hasType(FIRE_TYPE))
                    {
                        lightIt = true;
                    }
                }
            }

            // An open error window whose "Error" layer overlaps this cell's world point keeps the
            // tile from lighting.
            if (ErrorWindow.numErrorWindows > 0 && Physics2D.OverlapPoint(MatchManager.instance.toWorldCoord(_gridPos), LayerMask.GetMask("Error")))
            {
                lightIt = false;
            }

            if (lightIt)
            {
                _litCounter = litTime;
                _lit = true;

                MatchManager.instance.playLitSound();
            }
        }
    }

    public virtual void doExplosion()
    {
        MatchManager.instance.playExplosionSound();
        
        // The explosion is parented to the grid with unit scale and takes this tile's x and y. Its
        // init then kills everything else on the cell, before the explosion joins the grid.
        GameObject bomb = Instantiate(explosionPrefab) as GameObject;
        bomb.transform.parent = MatchManager.instance.transform;
        bomb.transform.localScale = Vector3.one;

        MatchPiece bombPiece = bomb.GetComponent<MatchPiece>();
        bombPiece.x = x;
        bombPiece.y = y;
        bombPiece.init();
        MatchManager.instance.addToCurrentGrid(bombPiece);

        die();
    }

    public override void activateTile()
    {
        // A click explodes the tile at once, skipping the lit countdown.
        MatchManager.instance.startEnemyTurn();

        PersistentHubManager.instance.tutotrialSeen("bombClicked");

        doExplosion();
    }
}

/*
 * A grid tile that rumbles once observed and later replaces itself with an explosion piece. A
 * normal observation arms _explodeOnTileUp: the tile then explodes on its next turn when no tile
 * is held, and it starts the enemy turn. A flash observation arms _explodeAfterCounter with a
 * flashExplodeTime countdown that Update runs down. Until that countdown ends the tile counts as
 * fire and is not turn-ready. Either armed state makes shouldRumble true, which jitters the sprite
 * each frame while the tile is alive.
 */
using UnityEngine;

public class ProbeTile : MatchTile
{
    public GameObject explosionPrefab;
    public AudioClip explosionSound;
    public AudioClip rumbleSound;
    public Sprite closedSprite;

    protected bool _explodeOnTileUp;
    protected bool shouldRumble
    {
        get
        {
            return _alive && (_explodeAfterCounter || _explodeOnTileUp);
        }
    }

    public float flashExplodeTime = 0.8f;
    protected float _explodeCounter;
    protected bool _explodeAfterCounter;

    public override bool isFire()
    {
        return _explodeAfterCounter || base.isFire();
    }

    public override bool isTurnReady()
    {
        // The countdown must be finished first; after that an armed tile is ready even when the
        // base says it is not. E.g. with flashExplodeTime 0.8 the tile waits about 0.8 seconds of
        // frames.
        return _explodeCounter <= 0f && (shouldRumble || base.isTurnReady());
    }

    public override void onObserved()
    {
        _spriteRender.sprite = closedSprite;
        _explodeOnTileUp = true;
        MatchManager.instance.playRumbleSound();
    }

    public override void onFlashObserved()
    {
        MatchManager.instance.movingTiles = true;
        _explodeCounter = flashExplodeTime;
        _spriteRender.sprite = closedSprite;
        _explodeAfterCounter = true;
        MatchManager.instance.playRumbleSound();
    }

    public override void performTurn()
    {
        base.performTurn();
        // The timed explosion is checked first, so a tile armed both ways explodes through this
        // branch and does not start the enemy turn here.
        if (_explodeAfterCounter && _explodeCounter <= 0f)
        {
            doExplosion();
        }
        else if (_explodeOnTileUp && !MatchManager.instance.tileIsHeld)
        {
            doExplosion();
            MatchManager.instance.startEnemyTurn();
        }
    }

    public override void Update()
    {
        base.Update();
        if (_explodeCounter > 0f)
        {
            // The counter can end up below zero by one frame's delta; every check uses <= 0, so
            // that still counts as finished.
            _explodeCounter -= Time.deltaTime;
        }

        if (shouldRumble)
        {
            // The sprite is offset by up to 0.1 on x and y from _spriteTarget and keeps its
            // current z, so it shakes around its target spot rather than drifting.
            _spriteRender.transform.localPosition = (Vector3)(_spriteTarget) + Random.Range(-0.1f,0.1f) * Vector3.right + Random.Range(-0.1f,0.1f) * Vector3.up
                + _spriteRender.transform.localPosition.z * Vector3.forward;
        }
    }

    public virtual void doExplosion()
    {
        MatchManager.instance.playExplosionSound();
        GameObject explosionObject = Instantiate(explosionPrefab) as GameObject;
        explosionObject.transform.parent = MatchManager.instance.transform;
        explosionObject.transform.localScale = Vector3.one;

        MatchPiece part = explosionObject.GetComponent<MatchPiece>();
        part.x = x;
        part.y = y;
        part.init();

        // The explosion piece takes this tile's own x and y, and die is called only after that
        // piece has been created.
        die();
    }
}

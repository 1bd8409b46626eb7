/*
 * A grid piece that fades in on revealed nodes, attaches to a player or enemy sharing its node,
 * and exposes overridable host turn hooks. After attaching, it leaves the grid, rides the host's
 * sprite and becomes the host's only virus, replacing any older one. Dying while attached plays a
 * short ballistic arc, then an explosion, then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class Virus : GridPiece
{
    /// <summary>
    /// The pieces a virus attaches to when it shares their node: the player or an enemy.
    /// </summary>
    public const uint VIRUS_INFECT_TYPE = PLAYER_TYPE | ENEMY_TYPE;

    public GameObject matchVirusPrefab;
    public Sprite iconSprite;
    public GameObject explosionPrefab;
    public AudioClip explosionSound;
    /// <summary>
    /// Alpha lost per second while hidden: at 8 a fully shown virus fades out in 0.125 s.
    /// </summary>
    public float fadeSpeed = 8f;
    protected bool _attached = false;
    protected GridPiece _host;
    protected bool _hostIsPlayer = false;
    protected bool _dying = false;
    public float dyingTime = 1f;
    protected float _dyingCounter = 0f;
    public float dyingGravity = -20;
    public float dyingXVel = -2;
    protected Vector2 _dyingVelocity;
    protected bool _delayVirusWindow = false;

    public override void initType()
    {
        // The type is set here and in Start, so it holds whichever of the two runs.
        _type = VIRUS_TYPE;
    }

    public override void Start()
    {
        base.Start();

        _type = VIRUS_TYPE;
    }

    public override void Update()
    {
        if (shouldAppear())
        {
            alpha = 1;
        }
        else
        {
            alpha = Mathf.Max(alpha - Time.deltaTime * fadeSpeed, 0);
        }

        // only do normal movement if we're not attached
        if (!_attached && !_dying)
        {
            // Attached or dying viruses skip base movement, since their position comes from the
            // parent or the death arc.
            base.Update();
        }

        // if we want to die
        if (_dying)
        {
            // Half a position step, the velocity update, then the other half: a midpoint step, so
            // the arc does not depend on whether position or velocity changes first.
            transform.position += (Vector3)(_dyingVelocity * Time.deltaTime / 2);
            _dyingVelocity += Vector2.up * dyingGravity * Time.deltaTime;
            transform.position += (Vector3)(_dyingVelocity * Time.deltaTime / 2);

            _dyingCounter -= Time.deltaTime;

            if (_dyingCounter <= 0)
            {
                GlobalAudio.instance.audio.PlayOneShot(explosionSound);
                Instantiate(explosionPrefab, transform.position, Quaternion.identity);
                Destroy(gameObject);
            }
        }
    }

    public override void die()
    {
        // An attached virus is detached from its host and sent off at (dyingXVel, 2) under
        // dyingGravity for dyingTime seconds; an unattached one uses the base death.
        if (_attached && _alive)
        {
            transform.parent = null;
            if (_host != null)
            {
                _host.virus = null;
            }
            _dyingCounter = dyingTime;
            _dyingVelocity = new Vector2(dyingXVel, 2);
            _dying = true;
        }
        else
        {
            base.die();
        }
    }

    protected virtual bool shouldAppear()
    {
        ComputerNode me = GridManager.instance.currentNode(_gridPos);

        // shouldn't really happen but just in case
        if (_attached)
            return true;

        // An unattached virus shows only while its node is activated.
        return me.nodeActivated();
    }

    public override void performTurn()
    {
        base.performTurn();

        // see if we should attach to the enemy
        foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(_gridPos))
        {
            if (piece.hasType(Virus.VIRUS_INFECT_TYPE))
            {
                attachToPiece(piece);
                break;
            }
        }
    }

    public virtual void attachToPiece(GridPiece piece)
    {
        _attached = true;
        _host = piece;
        // Resets the sprite offset and rides the host's sprite, half a unit up and one unit toward
        // -z.
        _spriteRender.transform.localPosition = Vector3.zero;
        transform.parent = piece.spriteRender.transform;

        transform.localPosition = new Vector3(0, 0.5f, -1);

        // Leaves the grid without dying, so the virus stays alive as the host's passenger.
        GridManager.instance.removeFromGameAndNotKill(this);

        _delayVirusWindow = false;
        // An existing virus on the host is killed, and the flag is then passed on to delay the
        // virus window for the player.
        if (piece.virus != null)
        {
            piece.virus.die();
            _delayVirusWindow = true;
        }
        piece.virus = this;

        if (piece.hasType(Player.PLAYER_TYPE))
        {
            _hostIsPlayer = true;
            attachToPlayer(piece as Player);
        }
        else if (piece.hasType(Enemy.ENEMY_TYPE))
        {
            _hostIsPlayer = false;
            attachToEnemy(piece as Enemy);
        }
    }

    public void attachToMainPlayerInAFewFrames()
    {
        StartCoroutine(attachToMainPlayer());
    }

    /// <summary>
    /// Waits five frame ends, then attaches to the grid's player.
    /// </summary>
    protected IEnumerator attachToMainPlayer()
    {
        for (int i = 0; i < 5; ++i)
        {
            yield return new WaitForEndOfFrame();
        }

        attachToPiece(GridManager.instance.player);
    }

    protected virtual void attachToPlayer(Player player)
    {
        // activate the virus window to ask for what to do
        DungeonGridManager.dungInstance.virusAttached(this, _delayVirusWindow);
    }

    protected virtual void attachToEnemy(Enemy enemy)
    {

    }

    /// <summary>
    /// Host hook defaults: turn-ready reports true and every other hook reports false; subclasses
    /// override them.
    /// </summary>
    public virtual bool hostIsTurnReady()
    {
        return true;
    }

    public virtual bool hostPreTurn()
    {
        return false;
    }

    public virtual bool hostPreOurTurn()
    {
        return false;
    }

    public virtual bool hostPostTurn()
    {
        return false;
    }

    public virtual bool hostPostOurTurn()
    {
        return false;
    }

    public virtual bool hostBeginTurn()
    {
        return false;
    }

    public virtual bool hostEndTurn()
    {
        return false;
    }
}

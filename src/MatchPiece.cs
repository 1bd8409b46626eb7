/*
 * Base behaviour for any object placed on the match grid. It keeps a bitmask type, turn flags, a
 * grid cell and a sprite renderer. It also glides the object's local position toward a target set
 * by moveToPoint. init caches the renderer, reads the starting cell and registers with
 * MatchManager.instance, so alpha and gridPos rely on it having run. Update then advances motion
 * each frame unless the manager is paused, and snaps the object onto its cell once speed drops to
 * zero. performTurn forwards to performOurTurn only between beginTurn and endTurn.
 */
using System;
using UnityEngine;

// MatchPiece: the general class for any object that needs to display a sprite in the game grid.

public class MatchPiece: MonoBehaviour {

	/// <summary>
	/// Eight directions including diagonals; pointFromDir handles all eight, while allDirs and the
	/// clockwise rotation use only the four orthogonal ones.
	/// </summary>
	public enum Dir {
		UP, UPRIGHT, RIGHT, DOWNRIGHT, DOWN, DOWNLEFT, LEFT, UPLEFT
	}

	/// <summary>
	/// The four orthogonal directions in clockwise order, starting at UP.
	/// </summary>
	public static Dir[] allDirs = { Dir.UP, Dir.RIGHT, Dir.DOWN, Dir.LEFT };

	/// <summary>
	/// Quarter turn clockwise, e.g. LEFT gives UP; a diagonal falls to the default and is returned
	/// unchanged.
	/// </summary>
	public static Dir nextClockwiseDir( Dir dir )
	{
		switch ( dir )
		{
		case Dir.UP :
			return Dir.RIGHT;

		case Dir.RIGHT :
			return Dir.DOWN;

		case Dir.DOWN :
			return Dir.LEFT;

		case Dir.LEFT :
			return Dir.UP;

		default :
			return dir;
		}
	}

	/// <summary>
	/// Each flag is a separate bit, so one piece's _type can combine several, e.g. TILE_TYPE |
	/// NON_FLAMMABLE_TYPE is 1 + 16 = 17, and hasType matches either flag.
	/// </summary>
	public const uint TILE_TYPE = (uint)( 1 << 0 );
	public const uint ENEMY_TYPE = (uint)( 1 << 1 );
	public const uint NODE_TYPE = (uint)( 1 << 2 );
	public const uint FIRE_TYPE = (uint)( 1 << 3 );
	public const uint NON_FLAMMABLE_TYPE = (uint)( 1 << 4 );		// tells fire to skip over
	public const uint NON_TILE_TYPE = (uint)( 1 << 5 );
	public const uint VIRUS_TYPE = (uint)( 1 << 6 );
	public const uint FRAG_TYPE = (uint)( 1 << 7 );
	public const uint PROTECTIVE_BARRIER_TYPE = (uint)( 1 << 8 );		// tells the virus to skip over
	public const uint ENEMY_DESTROYER_SOURCE_TYPE = (uint)( 1 << 9 );
	

	// Turn state of the piece
	protected bool _isOurTurn = false;
	/// <summary>
	/// Set by beginTurn and cleared by endTurn; performTurn does nothing while it is false.
	/// </summary>
	public bool isOurTurn { get { return _isOurTurn; } }

	public virtual bool isFire()
	{
		return this.hasType( FIRE_TYPE );
	}

	public virtual void beginTurn()
	{
		_isOurTurn = true;
	}

	public virtual void endTurn()
	{
		_isOurTurn = false;
	}


	// Matching properties
	protected float _lastMoveTime = 0.0f;
	public float lastMoveTime { get { return _lastMoveTime; } set { _lastMoveTime = value; } }

	// Rendering properties
	protected SpriteRenderer _spriteRender;
	public SpriteRenderer spriteRender { get { return _spriteRender; } }
	/// <summary>
	/// True when the renderer came from a child object rather than from this object.
	/// </summary>
	protected bool _spriteIsChild = false;
	public bool spriteIsChild { get { return _spriteIsChild; } }

	// Motion properties
	protected Vector2 _velocity = new Vector2( 0.0f, 0.0f );

	// Pathing properties
	protected Vector2 _currentMovementTarget;
	/// <summary>
	/// Speed of the current move in local units per second; zero means stationary, which moving,
	/// isTurnReady and Update all test.
	/// </summary>
	protected float _moveSpeed = 0.0f;
	public float moveSpeed = 15.0f;

	// Grid positioning properties
	protected Vector2 _gridPos;
	/// <summary>
	/// Cell coordinates, not local position; init and preTurn refresh it from x and y.
	/// </summary>
	public Vector2 gridPos { get { return _gridPos; } set { _gridPos = value; } }
	protected Vector2 _nextPoint;
	public Vector2 nextPoint { get { return _nextPoint; } set { _nextPoint = value; } }
	public bool moving { get { return _moveSpeed != 0; } }

	// Misc
	protected bool _alive = true;
	public bool alive { get { return _alive; } set { _alive = value; } }
	protected uint _type;
	public uint type { get { return _type; } }
	/// <summary>
	/// True if any bit overlaps, so passing several ORed flags tests for any one of them, not all.
	/// </summary>
	public bool hasType(uint testType) { return ( _type & testType ) != 0; }

	// Turn properties
	protected bool _turnPerformed = false;
	public bool turnPerformed { get { return _turnPerformed; } set { _turnPerformed = value; } }

	// Depth property
	protected int _gridDepth;
	public int gridDepth { get { return _gridDepth; } set { _gridDepth = value; } }

	// coordinate helpers
	public float x { 
		get { return this.transform.localPosition.x; } 
		// localPosition is a struct returned by value, so each setter rebuilds the whole vector
		// and keeps the other two axes.
		set { this.transform.localPosition = new Vector3( value, this.transform.localPosition.y, this.transform.localPosition.z ); } 
	}
	public float y { 
		get { return this.transform.localPosition.y; } 
		set { this.transform.localPosition = new Vector3( this.transform.localPosition.x, value, this.transform.localPosition.z ); } 
	}
	public float z { 
		get { return this.transform.localPosition.z; } 
		set { this.transform.localPosition = new Vector3( this.transform.localPosition.x, this.transform.localPosition.y, value ); } 
	}

	// effects
	public float alpha {
		get { return _spriteRender.color.a;  }
		// Replaces the colour with one that differs only in alpha; needs the renderer cached by
		// init.
		set { _spriteRender.color = new Color( _spriteRender.color.r, _spriteRender.color.g, _spriteRender.color.b, value ); }
	}


	public virtual void init()
	{
		// Prefers a renderer on this object and falls back to the first SpriteRenderer found among
		// its children.
		_spriteRender = this.renderer as SpriteRenderer;
		if ( _spriteRender == null )
		{
			_spriteRender = this.transform.GetComponentInChildren<SpriteRenderer>();
			if ( _spriteRender != null )
			{
				_spriteIsChild = true;
			}
		}

		_gridPos = MatchManager.instance.toGridCoord( x, y );
		_nextPoint = _gridPos;

		MatchManager.instance.addPiece( this );
	}

	public virtual void onSwap()
	{
	}

	public virtual void preStart()
	{

	}

	public virtual void onSwapCancel()
	{

	}

	public virtual void preTurn()
	{
		// Resyncs the cell from the current position, since a move may have changed it since the
		// last turn.
		_gridPos = MatchManager.instance.toGridCoord( x, y );
	}

	public virtual void postTurn()
	{

	}

	public virtual bool isTurnReady()
	{
		return _moveSpeed == 0.0f;
	}

	public virtual void performTurn()
	{
		if ( _isOurTurn )
		{
			performOurTurn();
		}
	}

	public virtual void performOurTurn()
	{

	}

	public virtual void die()
	{
		_alive = false;

		// Clearing _alive first means canEnterPoint stops treating this piece as a blocker.
		MatchManager.instance.removeFromGame( this );
	}

	public virtual void offTurnRemove()
	{
		// Unregisters from both the piece list and the current grid before destroying the object.
		MatchManager.instance.removePiece( this );
		MatchManager.instance.removeFromCurrentGrid( this );
		UnityEngine.Object.Destroy( this.gameObject );
	}

	protected void updateMotion()
	{
		// normalize our velocity based on our speed
		float moving = _moveSpeed * Time.deltaTime;

		// interpolate
		Vector2 moveTo = Vector2.MoveTowards( this.transform.localPosition, new Vector2( _currentMovementTarget.x, this.transform.localPosition.y ), moving );
		// MoveTowards first steps at most one frame's distance along x only, then the next call
		// steps along y from the new position. With speed 15 and a 0.02 s frame, each axis moves
		// up to 0.3 per frame.
		this.x = moveTo.x;
		this.y = moveTo.y;
		moveTo = Vector2.MoveTowards( this.transform.localPosition, new Vector2( this.transform.localPosition.x, _currentMovementTarget.y ), moving );
		this.x = moveTo.x;
		this.y = moveTo.y;
	}

	protected void updatePointMovement()
	{
		if ( _moveSpeed == 0 )
		{
			return;
		}
		
		float xx = this.x;
		float yy = this.y;

		// check distance and precision
		Vector2 cmt = _currentMovementTarget;
		float dx = cmt.x - xx;
		float dy = cmt.y - yy;
		// Arrival check: if the remaining distance is under one frame's step (speed ×
		// smoothDeltaTime, e.g. 15 × 0.02 = 0.3), snap onto the target and stop. Zero speed then
		// lets Update snap to the cell.
		if ( Mathf.Sqrt( dx * dx + dy * dy ) < _moveSpeed * Time.smoothDeltaTime )
		{
			_moveSpeed = 0.0f;

			this.x = _currentMovementTarget.x;
			this.y = _currentMovementTarget.y;
		}
		else if ( _moveSpeed != 0 )
		{
			// apply speed in the dimension we need it
			float xVelocity;
			// Each axis gets +speed, -speed or 0 depending on which side of the target it lies.
			if ( xx != _currentMovementTarget.x )
			{
				xVelocity = ( xx < _currentMovementTarget.x ) ? _moveSpeed : -_moveSpeed;
			}
			else
			{
				xVelocity = 0.0f;
			}
			float yVelocity;
			if ( yy != _currentMovementTarget.y )
			{
				yVelocity = ( yy < _currentMovementTarget.y ) ? _moveSpeed : -_moveSpeed;
			}
			else
			{
				yVelocity = 0.0f;
			}

			_velocity = new Vector2( xVelocity, yVelocity );
		}
	}

	public void moveToPoint( Vector2 point, float speed )
	{
		_lastMoveTime = Time.time;
		_currentMovementTarget = point;
		// A nonzero speed starts the move; Update carries it out on later frames.
		_moveSpeed = speed;
	}

	public virtual void Update()
	{
		if ( MatchManager.instance.isPaused )
		{
			return;
		}

		updatePointMovement();

		// are we done moving?  Then reinforce our grid positions
		if ( _moveSpeed == 0 )
		{
			// A round trip through grid coordinates puts a stationary piece on the exact position
			// toActualCoord gives for its cell, removing leftover drift.
			Vector2 p = MatchManager.instance.toGridCoord( x, y );
			Vector2 q = MatchManager.instance.toActualCoord( p );
			this.x = q.x;
			this.y = q.y;
			_velocity = Vector2.zero;
		}

		// Runs even when stopped; with zero speed the step length is zero, so nothing moves.
		updateMotion();
	}

	/// <summary>
	/// Refuses the cell if any living piece in it, or any living piece claiming it, is rejected by
	/// this piece's canOverlapWithClaimer. The base version accepts every claimer, so here the
	/// result is always true unless a subclass overrides it.
	/// </summary>
	public virtual bool canEnterPoint( Vector2 point )
	{
		// Find out if we're the claimer in the first place
		foreach ( MatchPiece piece in MatchManager.instance.currentGridInhabitants( point ) )
		{
			if ( piece.alive && !canOverlapWithClaimer( piece ) )
			{
				return false;
			}
		}

		foreach ( MatchPiece piece in MatchManager.instance.claimedGridInhabitants( point ) )
		{
			if ( piece.alive && !canOverlapWithClaimer( piece ) )
			{
				return false;
			}
		}

		return true;
	}

	public virtual bool canOverlapWithClaimer( MatchPiece claimer )
	{
		return true;
	}

	/// <summary>
	/// One cell step with y growing upward, e.g. (2,3) with DOWNLEFT gives (1,2); an unknown value
	/// returns the point unchanged.
	/// </summary>
	public static Vector2 pointFromDir( Vector2 point, Dir dir )
	{
		switch ( dir )
		{
		case Dir.UP :
			return new Vector2( point.x, point.y + 1 );
			
		case Dir.UPRIGHT :
			return new Vector2( point.x + 1, point.y + 1 );
			
		case Dir.RIGHT :
			return new Vector2( point.x + 1, point.y );
			
		case Dir.DOWNRIGHT :
			return new Vector2( point.x + 1, point.y - 1 );
			
		case Dir.DOWN :
			return new Vector2( point.x, point.y - 1 );
			
		case Dir.DOWNLEFT :
			return new Vector2( point.x - 1, point.y - 1 );
			
		case Dir.LEFT :
			return new Vector2( point.x - 1, point.y );
			
		case Dir.UPLEFT :
			return new Vector2( point.x - 1, point.y + 1 );
			
		default :
			return point;
		}
	}
}

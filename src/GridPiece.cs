/*
 * Base for every piece on the grid. Each piece holds bit-flag types, a grid cell and turn flags,
 * and registers once with the grid manager in Start. Turns are driven from outside: beginTurn
 * raises the turn flag, performTurn calls performOurTurn only while that flag is set, and
 * isTurnReady waits until motion and any virus have finished. moveToPoint sets a target and speed
 * that Update uses each frame. When idle, a piece snaps to its cell, and child sprites that share
 * a cell are spread sideways.
 */
using UnityEngine;

public class GridPiece : MonoBehaviour {
	
	/// <summary>
	/// Each flag is a distinct power of two, so one piece can carry several types in _type.
	/// </summary>
	public const uint WALL_TYPE = 1u;
	public const uint NODE_TYPE = 2u;
	public const uint PLAYER_TYPE = 4u;
	public const uint ENEMY_TYPE = 8u;
	public const uint PROBE_TYPE = 16u;
	public const uint TREASURE_TYPE = 32u;
	public const uint THIEF_TYPE = 64u;
	public const uint NEUTRAL_TYPE = 128u;
	public const uint NETWORK_ENEMY_TYPE = 256u;
	public const uint BURIED_TYPE = 512u;
	public const uint VIRUS_TYPE = 1024u;
	public const uint EXIT_TYPE = 2048u;
	public const uint JOURNAL_TYPE = 4096u;
	public const uint NPC_TYPE = 8192u;
	public const uint SQUID_TYPE = 16384u;
	public const uint TRADE_TYPE = 32768u;
	public const uint WITCH_TYPE = 65536u;
	public const uint NO_TALK_NPC_TYPE = 131072u;
	public const uint SCANNER_TYPE = 262144u;
	public const uint CHALLENGE_TYPE = 524288u;
	public const uint DEAD_TYPE = 1048576u;
	public const uint DETECTED_TYPE = 2097152u;
	public const uint EVENT_TYPE = 4194304u;
	public const uint COLLIDER_TYPE = 8388608u;
	public const uint PROBE_SCANNABLE_TYPE = 16777216u;
	
	public float moveSpeed = 20.0f;
	
	/// <summary>
	/// SORTING_SPACING is the sideways gap between sprites that share a cell. SORTING_SPEED is how
	/// far a sprite slides toward its slot per unscaled second.
	/// </summary>
	protected const float SORTING_SPACING = 0.75f;
	protected const float SORTING_SPEED = 10.0f;
	
	protected bool _isOurTurn = false;
	public bool isOurTurn {
		get { return _isOurTurn; }
	}
	public virtual void beginTurn() {
		_isOurTurn = true;
	}
	
	public virtual void endTurn() {
		_isOurTurn = false;
	}
	
	protected SpriteRenderer _spriteRender;
	public SpriteRenderer spriteRender {
		get { return _spriteRender; }
	}
	protected bool _spriteIsChild;
	public bool spriteIsChild {
		get { return _spriteIsChild; }
	}
	
	public virtual bool isVisible {
		get {
			return _spriteRender != null && alpha > 0.0f && _spriteRender.enabled;
		}
	}
	
	protected int _depthIndex;
	public int depthIndex {
		get { return _depthIndex; }
		set { _depthIndex = value; }
	}
	
	protected Virus _virus;
	public Virus virus {
		get { return _virus; }
		set { _virus = value; }
	}
	
	protected Vector2 _velocity;
	protected Vector2 _currentMovementTarget;
	/// <summary>
	/// Zero means idle. moveToPoint sets it and updatePointMovement zeroes it on arrival; moving,
	/// isTurnReady and Update all test it.
	/// </summary>
	protected float _moveSpeed;
	
	protected Vector2 _gridPos;
	public Vector2 gridPos {
		get { return _gridPos; }
		set { _gridPos = value; }
	}
	
	protected Vector2 _nextPoint;
	public Vector2 nextPoint {
		get { return _nextPoint; }
		set { _nextPoint = value; }
	}
	
	public bool moving {
		get { return _moveSpeed != 0.0f; }
	}
	
	protected bool _alive = true;
	public bool alive {
		get { return _alive; }
		set { _alive = value; }
	}
	
	protected uint _type;
	public uint type {
		get { return _type; }
	}
	/// <summary>
	/// Returns true if any bit of testType is set, so a mask like PLAYER_TYPE | ENEMY_TYPE matches
	/// either type.
	/// </summary>
	public bool hasType(uint testType) {
		return (_type & testType) != 0;
	}
	
	protected bool _turnPerformed = false;
	public bool turnPerformed {
		get { return _turnPerformed; }
		set { _turnPerformed = value; }
	}
	
	/// <summary>
	/// Start sets this after registering, and each Update clears it, so a second Start call in the
	/// same frame does not add the piece twice.
	/// </summary>
	protected bool _startedThisFrame;
	
	
	public float x {
		get {
			return transform.localPosition.x;
		}
		set {
			transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z);
		}
	}
	
	public float y {
		get {
			return transform.localPosition.y;
		}
		set {
			transform.localPosition = new Vector3(transform.localPosition.x, value, transform.localPosition.z);
		}
	}
	
	public float z {
		get {
			return transform.localPosition.z;
		}
		set {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, value);
		}
	}
	
	/// <summary>
	/// Reads and writes only the alpha of the sprite colour, using the renderer that Awake found.
	/// </summary>
	public float alpha {
		get {
			return _spriteRender.color.a;
		}
		set {
			_spriteRender.color = new Color(_spriteRender.color.r, _spriteRender.color.g, _spriteRender.color.b, value);
		}
	}
	
	public virtual void initType() {}
	
	/// <summary>
	/// Looks for a renderer on this object first, then on its children. Only the child fallback
	/// sets _spriteIsChild, and sprite sorting requires that flag.
	/// </summary>
	public virtual void Awake() {
		_spriteRender = transform.GetComponent<SpriteRenderer>();
		if(_spriteRender == null) {
			_spriteRender = transform.GetComponentInChildren<SpriteRenderer>();
			if(_spriteRender != null) {
				_spriteIsChild = true;
			}
		}
	}
	
	/// <summary>
	/// Subclasses set _type before calling this. It derives the cell from the local position, then
	/// runs initType and then addPiece.
	/// </summary>
	public virtual void Start() {
		if(!_startedThisFrame) {
			_gridPos = GridManager.instance.toGridCoord(x, y);
			_nextPoint = _gridPos;
			initType();
			GridManager.instance.addPiece(this);
			_startedThisFrame = true;
		}
	}
	
	public virtual void InitAfterGrid() {}
	
	public virtual void preTurn() {}
	
	public virtual void postTurn() {}
	
	public virtual bool isTurnReady() {
		// Ready only when the piece is not moving and, if it hosts a virus, the virus reports its
		// host as ready.
		return _moveSpeed == 0.0f && (_virus == null || _virus.hostIsTurnReady());
	}
	
	public virtual void performTurn() {
		if(_isOurTurn) {
			performOurTurn();
		}
	}
	
	public virtual void performOurTurn() {}
	
	public virtual void die() {
		_alive = false;
		GridManager.instance.removeFromGame(this);
	}
	
	public virtual void onPieceDestroy() {}
	
	protected void updateMotion() {
		// Nothing moves while time is frozen. The same step is applied to x and then to y, so a
		// diagonal target is reached by an L-shaped path. Example: speed 20 over 0.05 s moves up
		// to 1 unit along each axis.
		if(Time.timeScale == 0.0f) {
			return;
		}
		float step = _moveSpeed * Time.deltaTime;
		Vector2 newPos = Vector2.MoveTowards(transform.localPosition, new Vector2(_currentMovementTarget.x, transform.localPosition.y), step);
		x = newPos.x;
		y = newPos.y;
		newPos = Vector2.MoveTowards(transform.localPosition, new Vector2(transform.localPosition.x, _currentMovementTarget.y), step);
		x = newPos.x;
		y = newPos.y;
	}
	
	protected void updatePointMovement() {
		if(_moveSpeed == 0.0f) {
			return;
		}
		float dx = x;
		float dy = y;
		float changeX = _currentMovementTarget.x - dx;
		float changeY = _currentMovementTarget.y - dy;
		// The piece arrives when the remaining distance is less than one frame's travel; it then
		// snaps to the target and its speed drops to zero. Otherwise each axis that still differs
		// from the target gets plus or minus the speed.
		if(Mathf.Sqrt(changeX * changeX + changeY * changeY) < _moveSpeed * Time.smoothDeltaTime) {
			_moveSpeed = 0.0f;
			x = _currentMovementTarget.x;
			y = _currentMovementTarget.y;
		}
		else if(_moveSpeed != 0.0f) {
			float velocityX;
			if(dx != _currentMovementTarget.x) {
				velocityX = dx < _currentMovementTarget.x ? _moveSpeed : -_moveSpeed;
			}
			else {
				velocityX = 0.0f;
			}
			float velocityY;
			if(dy != _currentMovementTarget.y) {
				velocityY = dy < _currentMovementTarget.y ? _moveSpeed : -_moveSpeed;
			}
			else {
				velocityY = 0.0f;
			}
			_velocity = new Vector2(velocityX, velocityY);
		}
	}
	
	public enum Dir {
		UP = 0,
		UPRIGHT = 1,
		RIGHT = 2,
		DOWNRIGHT = 3,
		DOWN = 4,
		DOWNLEFT = 5,
		LEFT = 6,
		UPLEFT = 7,
	}
	
	public static Dir[] allDirs = new Dir[]{Dir.UP, Dir.UPRIGHT, Dir.RIGHT, Dir.DOWNRIGHT, Dir.DOWN, Dir.DOWNLEFT, Dir.LEFT, Dir.UPLEFT};
	public static Dir nextClockwiseDir(Dir dir) {
		switch(dir) {
		case Dir.UP:
			return Dir.UPRIGHT;
		case Dir.UPRIGHT:
			return Dir.RIGHT;
		case Dir.RIGHT:
			return Dir.DOWNRIGHT;
		case Dir.DOWNRIGHT:
			return Dir.DOWN;
		case Dir.DOWN:
			return Dir.DOWNLEFT;
		case Dir.DOWNLEFT:
			return Dir.LEFT;
		case Dir.LEFT:
			return Dir.UPLEFT;
		case Dir.UPLEFT:
			return Dir.UP;
		}
		return dir;
	}
	
	public static Dir[] randomDirs() {
		Dir[] dirs = new Dir[]{Dir.UP, Dir.UPRIGHT, Dir.RIGHT, Dir.DOWNRIGHT, Dir.DOWN, Dir.DOWNLEFT, Dir.LEFT, Dir.UPLEFT};
		// Returns a new array on each call, passed to partialShuffle with a count of 32 (8
		// directions times 4).
		GlobalFuncs.partialShuffle<Dir>(dirs, dirs.Length * 4);
		return dirs;
	}
	
	protected virtual void updateSpriteSorting() {
		// Node pieces, pieces drawn by their own renderer and hidden pieces are never spread.
		if(hasType(NODE_TYPE) || !_spriteIsChild || !isVisible) {
			return;
		}
		float shift = 0.0f;
		// Only idle pieces, or any piece while time is frozen, get an offset slot. A moving piece
		// slides back to a shift of 0.
		if(_moveSpeed == 0.0f || Time.timeScale == 0.0f) {
			if(GridManager.instance.inGridLocation(this)) {
				int numInhabitants = GridManager.instance.numVisible(_gridPos) + 1;
				int myRank = GridManager.instance.visibleIndex(this) + 1;
				// Ranks are 1-based within numVisible + 1 slots. Example: if numVisible returns 2,
				// ranks 1 and 2 give 0.75 − 1.125 = −0.375 and 1.5 − 1.125 = 0.375, one on each
				// side of the centre.
				shift = (float)myRank * SORTING_SPACING - (float)numInhabitants * SORTING_SPACING / 2.0f;
			}
		}
		Vector3 targetPos = new Vector3(shift, _spriteRender.transform.localPosition.y, _spriteRender.transform.localPosition.z);
		// Uses unscaled time, so the spreading still animates while timeScale is zero.
		_spriteRender.transform.localPosition = Vector3.MoveTowards(_spriteRender.transform.localPosition, targetPos, Time.unscaledDeltaTime * SORTING_SPEED);
	}
	
	public virtual void moveToPoint(Vector2 point, float speed) {
		_currentMovementTarget = point;
		_moveSpeed = speed;
	}
	
	public virtual void Update() {
		_startedThisFrame = false;
		if(GridManager.instance.isPaused) {
			return;
		}
		
		if(shouldSort) {
			updateSpriteSorting();
		}
		
		updatePointMovement();
		
		// An idle piece is snapped to the actual coordinate of the grid cell its position maps to,
		// which removes drift.
		if(_moveSpeed == 0.0f) {
			Vector2 gridPoint = GridManager.instance.toGridCoord(x, y);
			Vector2 localPoint = GridManager.instance.toActualCoord(gridPoint);
			x = localPoint.x;
			y = localPoint.y;
			_velocity = Vector2.zero;
		}
		updateMotion();
	}
	
	public bool shouldSort = true;
	
	/// <summary>
	/// Checks only the pieces currently in the cell, not pieces that have claimed it. Any occupant
	/// rejected by canOverlapWithClaimer blocks entry, and an empty cell always returns true.
	/// </summary>
	public virtual bool canEnterPoint(Vector2 point) {
		
		foreach(GridPiece pointInhabitant in GridManager.instance.currentGridInhabitants(point)) {
			if(!canOverlapWithClaimer(pointInhabitant)) {
				return false;
			}
		}
		
		return true;
	}
	
	public virtual bool canOverlapWithClaimer(GridPiece claimer) {
		return true;
	}
	
	/// <summary>
	/// Moves one cell in the given direction. y grows upward, so UP adds 1 to y. Unlisted values
	/// return the point unchanged.
	/// </summary>
	public static Vector2 pointFromDir(Vector2 point, GridPiece.Dir dir) {
		switch(dir) {
		case GridPiece.Dir.UP:
			return new Vector2(point.x, point.y + 1);
		case GridPiece.Dir.UPRIGHT:
			return new Vector2(point.x + 1, point.y + 1);
		case GridPiece.Dir.RIGHT:
			return new Vector2(point.x + 1, point.y);
		case GridPiece.Dir.DOWNRIGHT:
			return new Vector2(point.x + 1, point.y - 1);
		case GridPiece.Dir.DOWN:
			return new Vector2(point.x, point.y - 1);
		case GridPiece.Dir.DOWNLEFT:
			return new Vector2(point.x - 1, point.y - 1);
		case GridPiece.Dir.LEFT:
			return new Vector2(point.x - 1, point.y);
		case GridPiece.Dir.UPLEFT:
			return new Vector2(point.x - 1, point.y + 1);
		default:
			return point;
		}
	}
}

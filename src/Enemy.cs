/*
 * Provides the shared turn logic for grid enemies. performTurn handles virus hooks, a pending
 * wait, death and stun countdowns, then passes on to performOurTurn. performOurTurn resolves a
 * collision with the player, runs the retreat steps that a collision or scan starts, and otherwise
 * calls walk, which subclasses override. walkTo and the hit handlers set _waitNextTurn and
 * _turnCounter, which isTurnReady and performTurn use to skip one turn. Update fades the enemy in
 * only where a scanner shares its cell, shakes it while dying, then removes it and hands a flagged
 * virus to the player.
 */
using UnityEngine;
using System.Collections.Generic;
public class Enemy : GridPiece {
	/// <summary>
	/// Set by a subclass's walk once it has picked a move, and cleared in beginTurn.
	/// </summary>
	protected bool _endTurnNextSync;
	public AudioClip rumbleSound;
	public AudioClip explodeSound;
	public AudioClip hurtSound;
	public AudioClip walkSound;
	/// <summary>
	/// The number of retreat steps started by onCollide or onScan.
	/// </summary>
	public int numRetreatsFromPlayer = 3;
	protected int _retreatCounter;
	/// <summary>
	/// Pairs a candidate point with its distance to the player so tryRetreatOneStep can rank it.
	/// </summary>
	protected struct PlayerDistPoint {
		public int playerDist;
		public Vector2 point;
		public PlayerDistPoint(int dist,Vector2 p) {
			playerDist = dist;
			point = p;
		}
	}
	public GameObject explosionPrefab;

	/// <summary>
	/// While moving, Update flips the sign of the sprite's z rotation every interval, so it rocks
	/// between +15 and -15 degrees.
	/// </summary>
	protected float wobbleInterval = 0.03f;
	protected float wobbleAngle = 15.0f;

	protected float _wobbleCounter;

	protected int _stunCounter;
	protected bool _stunned;

	protected GameObject _iceObj;

	public int stunCounter {
		get {
			return _stunCounter;
		}
		set {
			_stunCounter = value;
		}
	}
	/// <summary>
	/// Setting true greys the sprite and allows one stunned turn. Setting false thaws any ice and
	/// restores white.
	/// </summary>
	public virtual bool stunned {
		get {
			return _stunned;
		}
		set {
			_stunned = value;
			if(_stunned) {
				_spriteRender.color = new Color(0.5f,0.5f,0.5f);
				_stunCounter = 1;
			}
			else {
				if(_iceObj!=null) {
					unfreeze();
				}
				_spriteRender.color = Color.white;
			}
		}
	}
	/// <summary>
	/// Writes _stunned directly, so the grey tint and the count of 1 from the property are skipped.
	/// Two stunned turns are allowed and the sprite's Animator is paused.
	/// </summary>
	public void freeze(GameObject enemyIceObj) {
		_iceObj = enemyIceObj;
		_iceObj.transform.parent = _spriteRender.transform;
		_iceObj.transform.localScale = Vector3.one;
		_iceObj.transform.localPosition = new Vector3(0,0,0.1f);
		alpha = 0.5f;
		_stunned = true;
		_stunCounter = 2;
		if(_spriteRender.GetComponent<Animator>()!=null) {
			_spriteRender.GetComponent<Animator>().enabled = false;
		}
	}

	public void unfreeze() {
		if(_iceObj!=null) {
			_iceObj.GetComponent<Animator>().Play("EnemyIceDeform");
			if(_spriteRender.GetComponent<Animator>()!=null) {
				_spriteRender.GetComponent<Animator>().enabled = true;
			}
		}
	}

	protected bool _transferVirusOnDeath;

	public bool transferVirusOnDeath {
		get {
			return _transferVirusOnDeath;
		}
		set {
			_transferVirusOnDeath = value;
		}
	}

	public override bool isTurnReady () {
		// While _waitNextTurn is set, the enemy reports ready at once, and performTurn then spends
		// that turn only clearing the flag.
		return base.isTurnReady() && _alive && (_waitNextTurn || _turnCounter<=0);
	}

	public GameObject statusBarSpritePrefab;

	protected EnemyStatusSprite _statusBarSprite;
	protected Vector3 _statusBarSpriteShakeCenter;

	/// <summary>
	/// Made from statusBarSpritePrefab when a mission's status bar first asks for it; it shows the
	/// enemy's own sprite.
	/// </summary>
	public GameObject statusBarSprite {
		get {
			if(_statusBarSprite == null) {
				_statusBarSprite = (Instantiate(statusBarSpritePrefab) as GameObject).GetComponent<EnemyStatusSprite>();
				_statusBarSprite.targetRender = _spriteRender;
			}
			return _statusBarSprite.gameObject;
		}
	}

	public override void initType () {
		_type = GridPiece.ENEMY_TYPE;
	}

	public override void Start () {
		base.Start();
	}

	public override void performTurn () {
		// The virus pre-turn hook can take over the whole turn.
		if(_virus!=null && _virus.hostPreTurn()) {
			return;
		}
		if(_waitNextTurn) {
			_waitNextTurn = false;
			return;
		}
		if(_dying) {
			return;
		}

		bool hasPlayer = false;
		foreach(GridPiece gp in GridManager.instance.currentGridInhabitants(_gridPos)) {
			if(gp.hasType(GridPiece.PLAYER_TYPE)) {
				hasPlayer = true;
				break;
			}
		}

		// A stun counts down only on the enemy's own turn, or on a single-enemy turn when the
		// player isn't in its cell. After freeze, that takes two such turns before stunned becomes
		// false.
		if(stunned && ((_isOurTurn) || (GridManager.instance.currentTurn==GridManager.Turn.SingleEnemyTurn && !hasPlayer))) {
			_stunCounter--;
			if(_stunCounter<=0) {
				stunned = false;
			}
			endTurn();
			return;
		}

		
		base.performTurn();
		if(_virus!=null && _virus.hostPostTurn()) {
			return;
		}
	}

	public override void beginTurn () {

		if(_virus!=null && _virus.hostBeginTurn()) {
			return;
		}
		base.beginTurn();

		// Each turn starts able to walk again.
		_endTurnNextSync = false;	
	}

	public override void endTurn() {
		if(_virus!=null && _virus.hostEndTurn()) {
			return;
		}
		base.endTurn();
	}

	/// <summary>
	/// The first call starts the death: the manager is notified, opacity is set to full unless
	/// frozen, and the shake timer starts. Removal happens in Update once dyingTime has passed.
	/// </summary>
	public override void die() {
		if(_alive) {
			GridManager.instance.enemyKilled();
			audio.PlayOneShot(rumbleSound);

			if(_iceObj==null) {
				alpha = 1.0f;
			}
			_alive = false;
			_dying = true;
			_dyingCounter = dyingTime;
			_shakeCenter = transform.localPosition;
		}
	}

	public float dyingTime = 1.0f;
	protected bool _dying;
	protected float _dyingCounter;
	protected Vector3 _shakeCenter;

	public float fadeSpeed = 5.0f;

	public virtual string behaviourDescription() {
		return"P.S. Our intel tells us that ENEMY tends to remain in one node unless scanned or engaged.";
	}

	protected void walkTo(Vector2 point) {
		walkTo(point,0);
	}

	/// <summary>
	/// With a positive wait, the following turn is skipped and isTurnReady waits for the counter to
	/// run out.
	/// </summary>
	protected void walkTo(Vector2 point, float waitTime) {
		_nextPoint = point;
		audio.PlayOneShot(walkSound);
		if(waitTime>0) {
			_turnCounter = waitTime;
			_waitNextTurn = true;
		}
	}

	protected float _turnCounter;
	protected bool _waitNextTurn;


	protected bool _actuallyDead;

	public int enemyCost = 1000;
	public float timeToTurn = 1.0f;
	// Update is called once per frame
	public override void Update () {
		// Fully visible while scanned, or half visible if frozen. Otherwise it fades at fadeSpeed
		// per second, so 5 takes it from 1 to 0 in 0.2 s. A dying enemy doesn't fade.
		if(shouldAppear()) {
			if(_iceObj==null)
				alpha = 1.0f;
			else
				alpha = 0.5f;
		}
		else if(!_dying) {
			alpha = Mathf.Max(alpha-(Time.deltaTime*fadeSpeed),0.0f);
		}
		base.Update();
		
		if(_dying) {
			_dyingCounter -= Time.deltaTime;
			float shakePca = 0.1f;
			// Jitters up to 0.1 on each axis around the position saved in die.
			transform.localPosition = _shakeCenter+Random.Range(-shakePca,shakePca)*Vector3.right
												+Random.Range(-shakePca,shakePca)*Vector3.up;
		}
		if (_dying && _dyingCounter <= 0) {

			GridManager.instance.mission.enemyDefeated();
			GridManager.instance.removeFromGame(this);
			Instantiate(explosionPrefab,transform.position-Vector3.up+_spriteRender.transform.localPosition,Quaternion.identity);

			GlobalAudio.instance.audio.PlayOneShot(explodeSound);

			// Hands the virus to the main player only when transferVirusOnDeath is set, then
			// clears both.
			if(_virus!=null && _transferVirusOnDeath) {
				_virus.transform.parent = GridManager.instance.transform;
				_virus.attachToMainPlayerInAFewFrames();
				_virus = null;
				_transferVirusOnDeath = false;
			}
		}


		if(_turnCounter>0) {
			_turnCounter -= Time.deltaTime;
		}

		// A nonzero move speed means the enemy is moving, so the wobble runs. At rest the sprite
		// is kept upright.
		if(_moveSpeed!=0) {

			_wobbleCounter -= Time.deltaTime;
			if(_wobbleCounter<=0) {
				float Z = _spriteRender.transform.localRotation.eulerAngles.z;
				_spriteRender.transform.localRotation = Quaternion.Euler(0,0,-Z);
				_wobbleCounter = wobbleInterval;
			}
				
		}
		else {
			_spriteRender.transform.localRotation = Quaternion.identity;
		}
		
	}

	protected virtual bool shouldAppear() {
		bool seenByScanner = false;
		// Converts the enemy's own position to grid coordinates. It appears only when a scanner
		// shares that cell.
		Vector2 playerPos = GridManager.instance.toGridCoord(x,y);
		foreach(GridPiece piece in GridManager.instance.currentGridInhabitants(playerPos)) {
			if(piece.hasType(GridPiece.SCANNER_TYPE)) {
				seenByScanner = true;
			}
		}
		return seenByScanner;
	}

	protected bool _retreating;

	public override void performOurTurn () {
		base.performOurTurn ();
		if(GridManager.instance.currentState==GridManager.GameState.TRANSITION_STATE) {
			return;
		}
		// If the enemy shares the player's cell and isn't already retreating, the collision is
		// resolved and nothing else happens this turn.
		if(!_retreating && _alive) {
			foreach(GridPiece piece in GridManager.instance.currentGridInhabitants(_gridPos)) {
				if(piece.hasType(GridPiece.PLAYER_TYPE)) {
					onCollide(piece as Player);

					return;
				}
			}
		}
		// Takes one retreat step per turn until the counter reaches zero, then the turn after that
		// ends the retreat.
		if(_retreating) {
			if(_retreatCounter>0) {
				tryRetreatOneStep();
			}
			else {
				_retreating = false;
				endTurn();
			}
		}
		else if(_endTurnNextSync) {
			endTurn();
		}
		else if(!_dying) {
			walk();
		}
	}

	/// <summary>
	/// By default the enemy stays put and ends its turn.
	/// </summary>
	protected virtual void walk() {
		endTurn();
	}

	public virtual bool readyForCollide() {
		return true;
	}

	/// <summary>
	/// Ignored while stunned. An enemy with no node it can enter dies. Otherwise it pauses briefly,
	/// the game sleeps for 0.5 s, and the player is charged enemyCost before the enemy retreats.
	/// </summary>
	public virtual void onCollide(Player player) {
		if(_stunned) {
			return;
		}

		_retreating = true;
		bool died = isTrapped();
		if(died && _alive) {
			die();
			if(_isOurTurn)
				endTurn();
			return;
		}
		if(!died) {
			_turnCounter = 0.1f;
			_waitNextTurn = true;

			_retreatCounter = numRetreatsFromPlayer;
			GridManager.instance.sleep(0.5f);

			audio.PlayOneShot(hurtSound);

			Camera.main.GetComponent<ScreenShake>().bigShake();

			player.changeMoney(-enemyCost);


		}
	}

	public virtual bool scanRetreat() {
		return true;
	}

	/// <summary>
	/// Same retreat setup as a collision, but with no trap check and no charge, and a longer 0.5 s
	/// wait.
	/// </summary>
	public virtual void onScan() {
		_retreatCounter = numRetreatsFromPlayer;
		_turnCounter = 0.5f;
		_waitNextTurn = true;
		GridManager.instance.sleep(0.5f);

		audio.PlayOneShot(hurtSound);

		Camera.main.GetComponent<ScreenShake>().bigShake();

		_retreating = true;
	}

	/// <summary>
	/// Also counts cells that another enemy has claimed but not yet reached.
	/// </summary>
	protected bool containsOtherEnemy(Vector2 point) {
		foreach(GridPiece gp in GridManager.instance.currentGridInhabitants(point)) {
			if(gp.hasType(GridPiece.ENEMY_TYPE) && gp!=this) {
				return true;
			}
		}
		foreach(GridPiece gp in GridManager.instance.claimedGridInhabitants(point)) {
			if(gp.hasType(GridPiece.ENEMY_TYPE) && gp!=this) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Considers only linked neighbors without walls that are at least as far from the player as
	/// now, then picks at random among those farthest away. For example, from distance 2 with
	/// neighbors at 1, 3, 3 and 2, it picks one of the two at 3. If no neighbor qualifies, the
	/// enemy stays. The counter drops either way.
	/// </summary>
	protected virtual void tryRetreatOneStep() {
		_retreatCounter--;
		int distFromPlayer = GridManager.instance.distToPiece(_gridPos,GridManager.instance.player);
		ComputerNode currentNode = GridManager.instance.currentNode(_gridPos);
		List<PlayerDistPoint> betterPoints = new List<PlayerDistPoint>();
		List<PlayerDistPoint> equalPoints = new List<PlayerDistPoint>();
		int highestDistFromPlayer = distFromPlayer;
		foreach(Vector2 point in currentNode.allNeighbors()) {
			if(containsWall(point)) {
				continue;
			}
			int playerDist = GridManager.instance.distToPiece(point,GridManager.instance.player);
			if(playerDist>=distFromPlayer) {
				betterPoints.Add(new PlayerDistPoint(playerDist,point));
			}
			if(playerDist>highestDistFromPlayer) {
				highestDistFromPlayer = playerDist;
			}
		}
		if (betterPoints.Count>0) {
			List<Vector2> sortedPoints = new List<Vector2>();
			foreach(PlayerDistPoint pDistPoint in betterPoints) {
				if(pDistPoint.playerDist==highestDistFromPlayer) {
					sortedPoints.Add(pDistPoint.point);
				}
			}
			if(sortedPoints.Count>0) {
				walkTo(GlobalFuncs.getRandom<Vector2>(sortedPoints), timeToTurn/2.0f);
			}
		}
		else if(equalPoints.Count>0) {
			List<Vector2> sortedPoints = new List<Vector2>();
			foreach(PlayerDistPoint pDistPoint in equalPoints) {
				if(pDistPoint.playerDist==highestDistFromPlayer) {
					sortedPoints.Add(pDistPoint.point);
				}
			}
			walkTo(GlobalFuncs.getRandom<Vector2>(sortedPoints), timeToTurn/2.0f);
		}

	}

	
	/// <summary>
	/// Having no node under the enemy counts as trapped, and so does having no linked neighbor that
	/// canEnterPoint accepts.
	/// </summary>
	protected virtual bool isTrapped() {
		ComputerNode currentNode = GridManager.instance.currentNode(_gridPos);
		if(currentNode==null) {
			return true;
		}
		foreach(Vector2 absNeighbor in currentNode.allNeighbors()) {
			if(canEnterPoint(absNeighbor)) {
				return false;
			}
		}
		return true;
	}

	protected bool containsWall(Vector2 point) {
		foreach(GridPiece gp in GridManager.instance.currentGridInhabitants(point)) {
			if(gp.hasType(GridPiece.WALL_TYPE)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A point without a node is never enterable, whatever the base rules say.
	/// </summary>
	public override bool canEnterPoint (Vector2 point)
	{
		if(GridManager.instance.currentNode(point)==null) {
			return false;
		}
		return base.canEnterPoint (point);
	}

	/// <summary>
	/// The enemy may share a claimed cell with any claimer except a challenge piece.
	/// </summary>
	public override bool canOverlapWithClaimer(GridPiece claimer) {
		return !claimer.hasType(GridPiece.CHALLENGE_TYPE);
	}

	public override void moveToPoint(Vector2 point, float speed) {
		base.moveToPoint(point, speed);
		_wobbleCounter = wobbleInterval;
		// Starts the wobble tilted +15 degrees, and Update then flips it each interval.
		_spriteRender.transform.localRotation = Quaternion.Euler(0,0,wobbleAngle);
	}

	public virtual int comparePoints(Vector2 point1,Vector2 point2) {
		return 0;
		
	}

	
}

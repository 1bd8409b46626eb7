/*
 * Drives enemy pieces on the match grid: spawning, taking damage, turn behaviour, retreating and
 * showing status and chat windows, with small subclasses that change only how an enemy steps or
 * where it may spawn. performOurTurn is the centre: it reads flags that die, startRetreat,
 * gridSettled and Update set, then chooses between retreating toward a home cell, waiting,
 * attacking, starting a full turn or walking. The _nextTurnCounter countdown, reduced in Update
 * and checked by isTurnReady, spaces these decisions out over time. Most side effects go through
 * the MatchManager singleton (player health, actions, windows, grid queries).
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Enemy piece whose turn is a flag-driven state machine; performOurTurn is expected to run several
/// times per turn, advancing one stage per call.
/// </summary>
public class MatchEnemy : MatchPiece {

	public string enemyID = "idle";

	public GameObject[] alternativeTileset;
	public string[] enemyNames;
	public string[] enemyDefeatPhrases;
	public string[] enemyTauntPhrases;
	public string[] enemyHurtPhrases;
	public string[] enemyUnhurtPhrases;

	public int damage = 1;
	/// <summary>
	/// Number of player actions restored when the enemy dies on its own turn and after a full turn
	/// ends.
	/// </summary>
	public int playerActions = 4;
	public int playerSneakAttackActions = 2;

	public int heatDamage = 15;
	public int energyDamage = 2;

	public GameObject trashPrefab;

	public AudioClip rumbleSound;
	public AudioClip explodeSound;
	public AudioClip hurtSound;
	public AudioClip walkSound;
	public AudioClip spawnSound;

	/// <summary>
	/// Seconds of shaking between the killing hit and removal.
	/// </summary>
	public float dyingtime = 1.0f;
	/// <summary>
	/// Seconds of shaking after a hit that does not kill, including hits while invincible.
	/// </summary>
	public float rumbleTime = 1.0f;
	/// <summary>
	/// Delay in seconds set after each retreat step before the next decision.
	/// </summary>
	public float nextTurnTime = 0.5f;
	/// <summary>
	/// Cell the current retreat is heading for, chosen in startRetreat.
	/// </summary>
	protected Vector2 _nextHomePoint;
	protected bool _retreating = false;
	protected bool _firstRetreat = false;

	protected bool _makeGarbageOnRetreat = false;

	public GameObject explosionPrefab;

	public bool retreatOnFullTurn = false;

	public int hp = 1;

	protected bool _retreatBecauseOfDiscovery = false;

	public virtual bool retreating { get { return _retreating; } }

	protected bool _dying = false;
	protected float _dyingCounter = 0.0f;

	public float fadeSpeed = 5.0f;

	protected Vector3 _shakeCenter;

	// rumble things
	protected bool _rumble = false;
	protected float _rumbleCounter = 0.0f;
	/// <summary>
	/// Set by a surviving hit; the next normal-path call to performOurTurn starts a retreat without
	/// shaking the screen.
	/// </summary>
	protected bool _startRetreatNextTurn = false;
	/// <summary>
	/// Set when the rumble countdown finishes; cleared on the next retreat step and used by
	/// shouldAppear.
	/// </summary>
	protected bool _justRumble = false;

	/// <summary>
	/// While above zero, isTurnReady reports false, so the enemy pauses between stages.
	/// </summary>
	protected float _nextTurnCounter = 0.0f;

	protected bool _startRetreatOnSettle = false;
	protected bool _attackOnSettle = false;
	protected bool _endTurnOnSettle = false;

	/// <summary>
	/// Set from outside through gridSettled; the settle-dependent branches in performOurTurn wait
	/// for it.
	/// </summary>
	protected bool _gridSettled = false;

	/// <summary>
	/// Per-turn stage flags, all cleared in beginTurn; see walk and startFullTurn for how they
	/// advance.
	/// </summary>
	protected bool _walkedThisTurn = false;
	protected bool _fullTurnThisTurn = false;
	protected bool _startedFullTurnThisTurn = false;

	public bool isInvincible = false;
	public GameObject statusBarSpritePrefab;
	protected EnemyStatusSprite _statusBarSprite;
	public GameObject statusBarSprite { get { return _statusBarSprite.gameObject; } }
	protected string _name = null;
	public string enemyName { get { return _name; } }

	protected bool _doneSneakAttack = false;
	public bool doneSneakAttack { get { return _doneSneakAttack; } }
	
	protected Sprite _startSprite;
	public Sprite startSprite { get { return _startSprite; } }

	public bool hasAlternativeTileset()
	{
		return alternativeTileset != null && alternativeTileset.Length > 0;
	}

	/// <summary>
	/// Counts as fire only during the death shake.
	/// </summary>
	public override bool isFire()
	{
		return _dying;
	}

	public void gridSettled()
	{
		_gridSettled = true;
	}

	public virtual void beginSneakAttackTurn()
	{
		MatchManager.instance.startPlayerTurn();
	}

	public void removeInvincibility()
	{
		isInvincible = false;
		_spriteRender.material.SetFloat("_Invincible", 0);
		_statusBarSprite.removeInvincibility();
		MatchManager.instance.enemyApproachWindow.removeInvincibility();
	}

	/// <summary>
	/// The type must be set before base.init runs. If initStatusBar already built the status
	/// sprite, it is reused and moved from the next-enemy window to the current one; otherwise one
	/// is built here. Both paths spawn an explosion just in front of the sprite.
	/// </summary>
	public override void init ()
	{
		_type = ENEMY_TYPE | NON_TILE_TYPE;
		base.init ();
		if ( isInvincible ) {
			_spriteRender.material.SetFloat("_Invincible", 1);
		}
		_startSprite = _spriteRender.sprite;
		if ( _statusBarSprite == null ) {
			GameObject statusObj = Instantiate(statusBarSpritePrefab) as GameObject;
			_statusBarSprite = statusObj.GetComponent<EnemyStatusSprite>();
			_statusBarSprite.invincible = isInvincible;
			_statusBarSprite.targetRender = _spriteRender;
			_statusBarSprite.GetComponentInChildren<SpriteRenderer>().sprite = _spriteRender.sprite;
			
			_statusBarSprite.transform.parent = MatchManager.instance.currentEnemyWindow;
			_statusBarSprite.transform.localPosition = new Vector3(-0.125f, 0.125f, -0.2f);
			_statusBarSprite.transform.localScale = Vector3.one;
			GameObject.Instantiate(explosionPrefab, _statusBarSprite.transform.position - Vector3.forward, Quaternion.identity);
		}
		else {
			
			_statusBarSprite.gameObject.SetActive(true);
			
			_statusBarSprite.transform.parent = MatchManager.instance.currentEnemyWindow;
			_statusBarSprite.transform.localPosition = new Vector3(-0.125f, 0.125f, -0.2f);
			_statusBarSprite.transform.localScale = Vector3.one;
			GameObject.Instantiate(explosionPrefab, _statusBarSprite.transform.position - Vector3.forward, Quaternion.identity);
		}
		// pick random grid point that is in bounds and has nothing in it (including the next point)
		List<Vector2> availablePoints = new List<Vector2>();
		for ( int x = 0; x < MatchManager.instance.gridWidth; ++x ) {
			for ( int y = 0; y < MatchManager.instance.gridHeight; ++y ) {
				if ( canSpawnOnPoint(new Vector2(x, y)) ) {
					availablePoints.Add(new Vector2(x, y));
				}
			}
		}
		// Only cells accepted by canSpawnOnPoint are candidates, so subclasses control placement
		// by overriding that check.
		Vector2 point = availablePoints.getRandom();
		_gridPos = point;
		_nextPoint = point;
		Vector2 coord = MatchManager.instance.toActualCoord(_gridPos);
		x = coord.x;
		y = coord.y;
		// The dungeon's first-enemy name applies only to the first enemy of the sequence;
		// otherwise this enemy's own names are used, falling back to the manager's shared list
		// when none are set.
		if ( DungeonGridManager.dungInstance != null && MatchManager.instance.enemySequenceIndex == 0 && 
		     DungeonGridManager.dungInstance.battleSettings.firstEnemyName != null )
				_name = DungeonGridManager.dungInstance.battleSettings.firstEnemyName;
		else if ( enemyNames == null || enemyNames.Length == 0)
			_name = MatchManager.instance.enemyNames.getRandom();
		else
			_name = enemyNames.getRandom();
		audio.PlayOneShot(spawnSound);
		MatchManager.instance.enemyApproachWindow.activateWindow(_name, this, _spriteRender.sprite);
	}
	
	public virtual bool canSpawnOnPoint(Vector2 point)
	{
		return canEnterPoint(point);
	}

	/// <summary>
	/// Builds the status sprite hidden, so addStatusToNextWindow can show it as a preview before
	/// init moves it.
	/// </summary>
	public virtual void initStatusBar()
	{
		_spriteRender = renderer as SpriteRenderer;
		
		GameObject statusObj = Instantiate(statusBarSpritePrefab) as GameObject;
		_statusBarSprite = statusObj.GetComponent<EnemyStatusSprite>();
		_statusBarSprite.invincible = isInvincible;
		_statusBarSprite.targetRender = _spriteRender;
		_statusBarSprite.GetComponentInChildren<SpriteRenderer>().sprite = _spriteRender.sprite;
		statusObj.SetActive(false);
	}
	
	public virtual void addStatusToNextWindow()
	{	
		_statusBarSprite.gameObject.SetActive(true);
		
		_statusBarSprite.transform.parent = MatchManager.instance.nextEnemyWindow;
		_statusBarSprite.transform.localPosition = Vector3.zero - Vector3.forward * 0.1f;
		_statusBarSprite.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Adds the enemy's own delay on top of the base readiness check.
	/// </summary>
	public override bool isTurnReady()
	{
		return base.isTurnReady() && _nextTurnCounter <= 0;
	}

	/// <summary>
	/// Ignored once dead. An invincible enemy only rumbles and retreats; otherwise each call
	/// removes one hp, e.g. hp 2 gives a hurt retreat on the first hit and the death sequence on
	/// the second.
	/// </summary>
	public override void die()
	{
		if ( _alive ) {
			if ( isInvincible ) {
				alpha = 1.0f;
				_rumble = true;
				_startRetreatNextTurn = true;
				_rumbleCounter = rumbleTime;
				_shakeCenter = transform.localPosition;
				if ( enemyUnhurtPhrases == null || enemyUnhurtPhrases.Length == 0 )
					MatchManager.instance.activateEnemyDefeatedWindow(_name, MatchManager.instance.enemyUnhurtPhrases.getRandom());
				else
					MatchManager.instance.activateEnemyDefeatedWindow(_name, enemyUnhurtPhrases.getRandom());
			}
			else {
				// The defeated window is also used to show the hurt and unhurt lines; only the
				// phrase list differs.
				hp--;
				if ( hp <= 0 ) {
					// Killing the enemy on its own turn hands the player a full set of actions.
					if ( _isOurTurn ) {
						MatchManager.instance.actions = playerActions;
					}
					audio.PlayOneShot(rumbleSound);
					alpha = 1.0f;
					_alive = false;
					_dying = true;
					_dyingCounter = dyingtime;
					_shakeCenter = transform.localPosition;
					_statusBarSprite.shake(dyingtime);
					if ( enemyDefeatPhrases == null || enemyDefeatPhrases.Length == 0 )
						MatchManager.instance.activateEnemyDefeatedWindow(_name);
					else
						MatchManager.instance.activateEnemyDefeatedWindow(_name, enemyDefeatPhrases.getRandom());
				}
				else {
					alpha = 1.0f;
					_rumble = true;
					_startRetreatNextTurn = true;
					_rumbleCounter = rumbleTime;
					_shakeCenter = transform.localPosition;
					if ( enemyHurtPhrases == null || enemyHurtPhrases.Length == 0 )
						MatchManager.instance.activateEnemyDefeatedWindow(_name);
					else
						MatchManager.instance.activateEnemyDefeatedWindow(_name, enemyHurtPhrases.getRandom());
					onHurt();
				}
			}
		}
	}

	protected virtual void onHurt()
	{

	}

	/// <summary>
	/// Alpha snaps to 1 whenever the enemy should be visible, else fades toward 0 at fadeSpeed per
	/// second (5 gives 0.2 s from full to hidden); fading is skipped while dying so the death stays
	/// visible.
	/// </summary>
	public override void Update ()
	{
		if ( shouldAppear() ) {
			alpha = 1.0f;
		}
		else if ( !_dying ) {
			alpha = Mathf.Max(alpha - Time.deltaTime * fadeSpeed, 0.0f);
		}
		if ( _nextTurnCounter > 0 ) {
			_nextTurnCounter -= Time.deltaTime;
		}

		base.Update();

		// Each frame jitters the position up to 0.1 on each axis around _shakeCenter; at the end
		// the enemy is reported destroyed, removed from the game and its status sprite destroyed.
		if ( _dying ) {
			_dyingCounter -= Time.deltaTime;
			float amt = 0.1f;
			transform.localPosition = _shakeCenter + UnityEngine.Random.Range(-amt,amt)*Vector3.right + 
										UnityEngine.Random.Range(-amt,amt)*Vector3.up;
			if ( _dyingCounter <= 0 ) {
				_dying = false;
				MatchManager.instance.deactivateEnemyDefeatedWindow();
				
				MatchManager.instance.enemyDestroyed();
				MatchManager.instance.removeFromGame(this);
				// make explosion and do destroy
				Instantiate(explosionPrefab, transform.position, Quaternion.identity);
				// The explosion sound plays through GlobalAudio rather than this object's own
				// audio source.
				GlobalAudio.instance.audio.PlayOneShot(explodeSound);
				Instantiate(explosionPrefab, _statusBarSprite.transform.position - Vector3.forward, Quaternion.identity);
				Destroy(_statusBarSprite.gameObject);
			}
		}
		if ( _rumble ) {
			_rumbleCounter -= Time.deltaTime;
			float amt = 0.1f;
			transform.localPosition = _shakeCenter + UnityEngine.Random.Range(-amt,amt)*Vector3.right + 
				UnityEngine.Random.Range(-amt,amt)*Vector3.up;
			// Snaps back to the exact centre so the jitter leaves no offset.
			if ( _rumbleCounter <= 0 ) {
				_rumble = false;
				_justRumble = true;
				MatchManager.instance.deactivateEnemyDefeatedWindow();
				transform.localPosition = _shakeCenter;
			}
		}
	}

	public override void beginTurn ()
	{
		_walkedThisTurn = false;
		_fullTurnThisTurn = false;
		_startedFullTurnThisTurn = false;
		base.beginTurn ();
	}

	/// <summary>
	/// Ending any turn also ends a retreat in progress and closes a status window left open by a
	/// hit.
	/// </summary>
	public override void endTurn()
	{
		_retreating = false;
		if ( _alive && MatchManager.instance.isEnemyStatusWindowActive() ) {
			MatchManager.instance.deactivateEnemyDefeatedWindow();
		}
		base.endTurn();
	}

	/// <summary>
	/// A retreat caused by stepping onto a computer node tells the tutorial once, then ends the
	/// turn.
	/// </summary>
	protected virtual void endTurnOnRetreat()
	{
		if ( _retreatBecauseOfDiscovery ) {
			_retreatBecauseOfDiscovery = false;
			if ( Tutorial.instance != null ) {
				Tutorial.instance.onEnemyDiscovered();
			}
		}
		endTurn();
	}

	protected virtual void onFinishRetreat()
	{
		
	}

	/// <summary>
	/// Each call advances one stage: a retreat step, a wait for the grid to settle, or the normal
	/// path below.
	/// </summary>
	public override void performOurTurn ()
	{
		if ( _retreating ) {
			// At the home cell, with player actions left the turn ends; with none, only the
			// retreat flag clears, so the next call takes the normal path and starts a full turn.
			if ( _gridPos == _nextHomePoint ) {
				if ( MatchManager.instance.actions > 0 ) {
					endTurnOnRetreat();
				}
				else
					_retreating = false;
				onFinishRetreat();
			}
			else {
				if ( _justRumble ) {
					_justRumble = false;
				}
				if ( _firstRetreat ) {
					_firstRetreat = false;
				}
				// find new point that is closer to the retreat point
				float dist = Mathf.Abs(_nextHomePoint.x - _gridPos.x) + Mathf.Abs(_nextHomePoint.y - _gridPos.y);
				// Candidates are in-grid neighbours strictly closer in Manhattan distance; from
				// (2,2) toward (4,4), (3,2) and (2,3) score 3 against the current 4, while (1,2)
				// scores 5 and is dropped.
				List<Vector2> availableDirPoints = new List<Vector2>();
				foreach ( Dir dir in allDirs ) {
					Vector2 pt = MatchPiece.pointFromDir(_gridPos, dir);
					if ( !MatchManager.instance.inGrid(pt) )
						continue;
					float newDist = Mathf.Abs(_nextHomePoint.x - pt.x) + Mathf.Abs(_nextHomePoint.y - pt.y);
					if ( newDist < dist ) {
						availableDirPoints.Add(pt);
					}
				}
				if ( availableDirPoints.Count > 0 ) {
					moveTo(availableDirPoints.getRandom());
				}
				else {
					// With no closer neighbour the retreat stops where it is.
					endTurn();
				}
			}
		}
		else if ( _startRetreatOnSettle && !_gridSettled ) {

		}
		// do normal stuff
		else {
			// find out if we are going to either attack or walk into a tile or garbage
			bool badStuff = false;
			bool forceRetreat = false;
			// Any living piece on this cell that the enemy may not share counts as being found; a
			// type 4 piece additionally marks the retreat as a discovery.
			foreach ( MatchPiece piece in MatchManager.instance.currentGridInhabitants(_gridPos) ) {
				if ( piece.alive ) {
					if ( !canOverlapWithClaimer(piece) ) {
						if ( piece.hasType(4) ) {
							_retreatBecauseOfDiscovery = true;
						}

						badStuff = true;
						forceRetreat = true;
					}
				}
			
			}
			// Checked before the retreat and walk choices below, so an attack can happen in the
			// same call as one of them.
			if ( _attackOnSettle && _gridSettled ) {
				_attackOnSettle = false;
				if ( enemyTauntPhrases == null || enemyTauntPhrases.Length == 0 )
					MatchManager.instance.activateEnemyTauntWindow(_name);
				else
					MatchManager.instance.activateEnemyTauntWindow(_name, enemyTauntPhrases.getRandom());
				MatchManager.instance.health -= damage;
				audio.PlayOneShot(hurtSound);
				MatchManager.instance.sleep(0.8f);
				MatchManager.instance.flash(0.2f);
				Camera.main.GetComponent<ScreenShake>().bigShake();
			}
			
			// A pending retreat takes priority over being found and consumes the settle flag.
			if ( _startRetreatNextTurn || ( _startRetreatOnSettle && _gridSettled ) ) {
				startRetreat(false);
				_startRetreatNextTurn = false;
				_startRetreatOnSettle = false;
				_gridSettled = false;
			}
			else if ( badStuff ) {
				// Being found costs the player damage and starts a retreat that shakes when damage
				// is positive.
				if (forceRetreat) {
					_makeGarbageOnRetreat = true;
					attackOnStartRetreat();
				}
				startRetreat();
			}
			else if ( _endTurnOnSettle && _gridSettled) {
				_endTurnOnSettle = false;
				endTurn();
			}
			else if ( _endTurnOnSettle && !_gridSettled) {
				// nothing
			}
			else {
				// do big attack
				if ( MatchManager.instance.actions == 0 )
					startFullTurn();
					// take a step
				else
					walk();
			}
		}
	}

	/// <summary>
	/// Damage is always applied, but the flash and the red pulse at the enemy's position only run
	/// when it is positive.
	/// </summary>
	protected virtual void attackOnStartRetreat()
	{
		MatchManager.instance.health -= damage;
		if ( damage > 0 ) {
			MatchManager.instance.flash(0.2f);
			MatchManager.instance.localRedPulse.transform.localPosition = new Vector3(x, y, 
				                                          MatchManager.instance.localRedPulse.transform.localPosition.z);
			MatchManager.instance.localRedPulse.startPulse();
		}
	}

	/// <summary>
	/// Shakes only when the enemy deals damage.
	/// </summary>
	public void startRetreat()
	{
		startRetreat((damage > 0));
	}

	/// <summary>
	/// Scans every enterable cell except the current one, starting from a random offset and
	/// wrapping; with width 6 and start 4, columns run 4,5,0,1,2,3. If none qualify, the current
	/// cell becomes home, so the next step ends the retreat at once.
	/// </summary>
	public virtual void startRetreat(bool doShake)
	{
		List<Vector2> availablePoints = new List<Vector2>();
		int randXStart = UnityEngine.Random.Range(0, MatchManager.instance.gridWidth);
		int randYStart = UnityEngine.Random.Range(0, MatchManager.instance.gridHeight);

		for ( int x = 0; x < MatchManager.instance.gridWidth; ++x ) {
			for ( int y = 0; y < MatchManager.instance.gridHeight; ++y ) {
				int actualX = (randXStart + x) % MatchManager.instance.gridWidth;
				int actualY = (randYStart + y) % MatchManager.instance.gridHeight;
				Vector2 pt = new Vector2(actualX, actualY);
				if ( !canEnterPoint(pt) || pt == _gridPos )
					continue;
				availablePoints.Add(pt);
			}
		}
		if ( availablePoints.Count == 0 )
			availablePoints.Add(_gridPos);
		availablePoints.shuffle();

		_nextHomePoint = availablePoints[0];
		_retreating = true;
		_firstRetreat = true;
		// Fixed half-second pause before the first retreat step.
		_nextTurnCounter = 0.5f;
		if (doShake) {
			audio.PlayOneShot(hurtSound);
			MatchManager.instance.sleep(0.5f);
			Camera.main.GetComponent<ScreenShake>().bigShake();
		}
	}

	/// <summary>
	/// Only sets the target cell; actual movement is left to the base piece.
	/// </summary>
	protected virtual void moveTo(Vector2 point)
	{
		_nextPoint = point;
		_statusBarSprite.shake();
		audio.PlayOneShot(walkSound);
		_nextTurnCounter = nextTurnTime;

	}

	/// <summary>
	/// Runs over three calls once player actions reach 0: the first waits 0.6 s, the second
	/// performs the attack, the third ends the full turn, ends the turn and restores playerActions.
	/// If the attack started a retreat, that retreat runs between the second and third calls.
	/// </summary>
	protected virtual void startFullTurn()
	{
		if ( !_startedFullTurnThisTurn ) {
			_startedFullTurnThisTurn = true;
			_nextTurnCounter = 0.6f;
		}
		else if ( _fullTurnThisTurn ) {
			endFullTurn();
			endTurn();
			MatchManager.instance.actions = playerActions;
		}
		else {
			_fullTurnThisTurn = true;
			performFullTurn();
		}
	}

	/// <summary>
	/// Taunts, deals damage and pauses 0.4 s; with retreatOnFullTurn the enemy then retreats
	/// without an extra shake.
	/// </summary>
	protected virtual void performFullTurn()
	{
		if ( enemyTauntPhrases == null || enemyTauntPhrases.Length == 0 )
			MatchManager.instance.activateEnemyTauntWindow(_name);
		else
			MatchManager.instance.activateEnemyTauntWindow(_name, enemyTauntPhrases.getRandom());
		MatchManager.instance.health -= damage;
		audio.PlayOneShot(hurtSound);
		MatchManager.instance.sleep(0.8f);
		MatchManager.instance.flash(0.2f);
		Camera.main.GetComponent<ScreenShake>().bigShake();
		_nextTurnCounter = 0.4f;
		if ( retreatOnFullTurn )
			startRetreat(false);
	}

	protected virtual void endFullTurn()
	{
		if ( _alive )
			MatchManager.instance.deactivateEnemyDefeatedWindow();
		if ( Tutorial.instance != null ) {
			Tutorial.instance.onEnemyAttack();
		}
	}

	/// <summary>
	/// The first call steps and the second ends the turn; the base takeStep already ends the turn
	/// on the first call.
	/// </summary>
	protected virtual void walk()
	{
		if ( _walkedThisTurn ) {
			endTurn ();
		}
		else {
			takeStep ();
			_walkedThisTurn = true;
		}
	}

	protected virtual void takeStep()
	{
		endTurn();
	}

	/// <summary>
	/// Both lookups read this enemy's entry in EnemyDatabase by enemyID.
	/// </summary>
	public virtual string behavior()
	{
		return EnemyDatabase.getAttribute(enemyID, "Behavior");
	}

	public virtual string onCycleOverText()
	{
		return EnemyDatabase.getAttribute(enemyID, "Oncycleover");
	}

	/// <summary>
	/// Sort comparer putting farther homes first, with distances bucketed by 4: distances 5 and 7
	/// both give 1 and compare equal, while 3 against 9 gives 0 against 2 and returns 1.
	/// </summary>
	protected int NewHomeComp(Vector2 home1, Vector2 home2)
	{
		int dist1 = (int) (Mathf.Abs(home1.x - _gridPos.x) + Mathf.Abs(home1.y - _gridPos.y)) / 4;
		int dist2 = (int) (Mathf.Abs(home2.x - _gridPos.x) + Mathf.Abs(home2.y - _gridPos.y)) / 4;
		if (dist1 > dist2) {
			return -1;
		} else if (dist2 > dist1) {
			return 1;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// A visible computer-node clue or an ice tile blocks sharing a cell; every other piece may
	/// overlap.
	/// </summary>
	public override bool canOverlapWithClaimer(MatchPiece piece)
	{
		if ( piece.hasType(4) && (piece as MatchComputerNode).clueIsVisible() )
			return false;
		if ( piece.hasType(1) && (piece as MatchTile).matchType == MatchTile.MatchType.Ice )
			return false;
		return true;
	}
	
	public void appear()
	{
		alpha = 1.0f;
	}
	
	/// <summary>
	/// Visible while rumbling, right after a rumble on the first retreat step, or while waiting to
	/// retreat on settle. Hidden off-turn or past the first retreat step; otherwise visible only
	/// when on a cell it may not share.
	/// </summary>
	public virtual bool shouldAppear()
	{
		if ( _rumble || (!_rumble && _justRumble && _firstRetreat || _startRetreatOnSettle ) )
			return true;
		if ( !_isOurTurn || (_retreating && !_firstRetreat) )
			return false;
		foreach ( MatchPiece piece in MatchManager.instance.currentGridInhabitants(_gridPos) ) {
			if ( !canOverlapWithClaimer(piece) ) {
				return true;
			}
		}
		return false;
	}

	protected virtual void chatIfNotSeen(string filename, string title)
	{
		// Already-seen chats are skipped; when the match chat window is busy the chat is not
		// marked seen, so it can show later.
		if ( PersistentHubManager.instance.haveSeenTutorial(filename) )
			return;
		if ( MatchManager.instance != null ) {
			if ( MatchManager.instance.chatWindow.isUp )
				return;
			// Sets the shared sprite and name before the chat window opens.
			DungeonEnemy.currentEnemySprite = _startSprite;
			DungeonEnemy.currentEnemyName = _name;
			MatchManager.instance.activateChatWindow(filename, title);
			PersistentHubManager.instance.tutotrialSeen(filename);
		}
		else {
			// Without a match manager, the dungeon's chat window is used instead.
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(filename, title);
			PersistentHubManager.instance.tutotrialSeen(filename);
		}
	}

	/// <summary>
	/// Same as chatIfNotSeen but always shows the chat and marks it seen.
	/// </summary>
	protected virtual void chat(string filename, string title)
	{
		if ( MatchManager.instance != null ) {
			MatchManager.instance.activateChatWindow(filename, title);
			PersistentHubManager.instance.tutotrialSeen(filename);
		}
		else {
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(filename, title);
			PersistentHubManager.instance.tutotrialSeen(filename);
		}
	}

}

/// <summary>
/// Walks back and forth along a row, turning around at the grid edge or at a blocked cell.
/// </summary>
public class MatchHorizontalEnemy : MatchEnemy {

	public string onMoveFilename;

	protected Dir _currentDir = Dir.RIGHT;

	/// <summary>
	/// Tries the current direction, then the reverse; if both are blocked, _nextPoint is left
	/// unchanged and the enemy stays put.
	/// </summary>
	protected override void takeStep()
	{
		Vector2 newPos = MatchPiece.pointFromDir(_gridPos, _currentDir);
		if ( !MatchManager.instance.inGrid(newPos) || !canEnterPoint(newPos) ) {
			if ( _currentDir == Dir.RIGHT ) {
				_currentDir = Dir.LEFT;
			}
			else {
				_currentDir = Dir.RIGHT;
			}
			newPos = MatchPiece.pointFromDir(_gridPos, _currentDir);
			if ( !MatchManager.instance.inGrid(newPos) || !canEnterPoint(newPos) )
				return;
		}
		if ( newPos != _gridPos ) {
			audio.PlayOneShot(walkSound);
			_statusBarSprite.shake();
		}
		_nextPoint = newPos;
	}

	protected override void walk()
	{
		if ( _walkedThisTurn ) {
			endTurn ();
			// After the turn ends, shows the move chat once, titled with the uppercased name
			// followed by .CHAT.
			if (onMoveFilename != string.Empty && onMoveFilename != null)
				chatIfNotSeen(onMoveFilename, _name.ToUpper() + ".CHAT");
		}
		else {
			takeStep ();
			_walkedThisTurn = true;
		}
	}
}

public class MatchRandomEnemy : MatchEnemy {

	/// <summary>
	/// Reused every step; up to one entry per direction.
	/// </summary>
	protected List<Vector2> _availablePoints = new List<Vector2>(4);

	/// <summary>
	/// Moves to a random enterable neighbour, or stays at _nextPoint when none exist; the sound and
	/// shake play only on a real move.
	/// </summary>
	protected override void takeStep()
	{
		_availablePoints.Clear();
		foreach ( Dir dir in allDirs ) {
			Vector2 pt = MatchPiece.pointFromDir(_gridPos, dir);
			if ( MatchManager.instance.inGrid(pt) && canEnterPoint(pt) ) {
				_availablePoints.Add(pt);
			}
		}
		Vector2 actualPoint = _nextPoint;
		if ( _availablePoints.Count > 0 ) {
			_availablePoints.shuffle();
			actualPoint = _availablePoints[0];
		}
		if ( actualPoint != _nextPoint ) {
			audio.PlayOneShot(walkSound);
			_statusBarSprite.shake();
		}
		_nextPoint = actualPoint;
	}
}

public class MatchTutorialEnemy : MatchEnemy
{
	/// <summary>
	/// Also refuses cells holding a Frag tile, on top of the base spawn rules.
	/// </summary>
	public override bool canSpawnOnPoint(Vector2 point)
	{
		foreach ( MatchPiece piece in MatchManager.instance.currentGridInhabitants(point) ) {
			if ( piece.hasType(1) && (piece as MatchTile).matchType == MatchTile.MatchType.Frag )
				return false;
		}
		return base.canSpawnOnPoint(point);
	}
}

/// <summary>
/// Bounces along one diagonal, switching between UPRIGHT and DOWNLEFT when blocked.
/// </summary>
public class MatchUpRightDiagEnemy : MatchEnemy
{
	protected Dir _currentDir = Dir.UPRIGHT;
	
	protected override void takeStep()
	{
		Vector2 newPos = MatchPiece.pointFromDir(_gridPos, _currentDir);
		if ( !MatchManager.instance.inGrid(newPos) || !canEnterPoint(newPos) ) {
			if ( _currentDir == Dir.UPRIGHT ) {
				_currentDir = Dir.DOWNLEFT;
			}
			else {
				_currentDir = Dir.UPRIGHT;
			}
			newPos = MatchPiece.pointFromDir(_gridPos, _currentDir);
			if ( !MatchManager.instance.inGrid(newPos) || !canEnterPoint(newPos) )
				return;
		}
		if ( newPos != _gridPos ) {
			audio.PlayOneShot(walkSound);
			_statusBarSprite.shake();
		}
		_nextPoint = newPos;
	}
	
	/// <summary>
	/// Rejects edge cells within two of a corner: on a 6x6 grid the x=0 column allows only y 2 and
	/// 3. Interior cells fall through to the base check.
	/// </summary>
	public override bool canSpawnOnPoint(Vector2 point)
	{
		if ( point.x == 0 ) {
			if ( point.y == 0 || point.y == 1 || point.y == MatchManager.instance.gridHeight - 1 || point.y == MatchManager.instance.gridHeight - 2) {
				return false;
			}
		}
		if ( point.x == MatchManager.instance.gridWidth - 1) {
			if ( point.y == 0 || point.y == 1 || point.y == MatchManager.instance.gridHeight - 1 || point.y == MatchManager.instance.gridHeight - 2 ) {
				return false;
			}
		}
		if ( point.y == 0 ) {
			if ( point.x == 0 || point.x == 1 || point.x == MatchManager.instance.gridWidth - 1 || point.x == MatchManager.instance.gridWidth - 2 ) {
				return false;
			}
		}
		if ( point.y == MatchManager.instance.gridHeight - 1 ) {
			if ( point.x == 0 || point.x == 1 || point.x == MatchManager.instance.gridWidth - 1 || point.x == MatchManager.instance.gridWidth - 2 ) {
				return false;
			}
		}
		return base.canSpawnOnPoint(point);
	}
}

/// <summary>
/// Bounces up and down a column; once blocked, any direction other than UP flips to UP.
/// </summary>
public class MatchVerticalEnemy : MatchEnemy {

	protected Dir _currentDir;

	protected override void takeStep()
	{
		Vector2 newPos = MatchPiece.pointFromDir(_gridPos, _currentDir);
		if ( !MatchManager.instance.inGrid(newPos) || !canEnterPoint(newPos) ) {
			if ( _currentDir == Dir.UP ) {
				_currentDir = Dir.DOWN;
			}
			else {
				_currentDir = Dir.UP;
			}
			newPos = MatchPiece.pointFromDir(_gridPos, _currentDir);
			if ( !MatchManager.instance.inGrid(newPos) || !canEnterPoint(newPos) )
				return;
		}
		if ( newPos != _gridPos ) {
			audio.PlayOneShot(walkSound);
			_statusBarSprite.shake();
		}
		_nextPoint = newPos;
	}
}

/// <summary>
/// The full-turn sequence still runs and restores player actions, but no taunt, damage or retreat
/// happens.
/// </summary>
public class NonAttackEnemy : MatchEnemy
{
	protected override void performFullTurn()
	{
	}
}

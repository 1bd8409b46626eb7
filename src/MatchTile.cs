/*
 * Implements a grid tile that the player can press, drag toward a neighbouring cell to swap
 * places, or click to spend or gain energy, and that plays out a timed death before MatchManager
 * removes it. tileDown starts a hold. Update turns pointer movement past a threshold into a drag
 * that offsets this tile's sprite and the mirrored sprite of a partner neighbour. On release,
 * commitTileSwap either snaps back or exchanges grid cells and calls onSwap on both tiles. The
 * sprite eases toward _spriteTarget every frame, so isTurnReady waits until it settles at its
 * local origin.
 */
using System;
using UnityEngine;

public class MatchTile : MatchPiece {
	
	public enum MatchType {
		Computer,
		
		Treasure,	
		Probe,
		Research,
		Neighbor,
		Ram,
		Garbage,
		Ice,
		
		Compass,
		BigCompass,
		BiggestCompass,
		Frag,
		BigFrag,
		BiggestFrag,	
		Battery,	
		CatPhoto,
		HealthIncreaser,
		Cauldron,
		
		InvincibleFrag,
		InvincibleBigFrag,
		InvincibleBiggestFrag,
		ChargedBattery,
		Pentagram,
		Copy,
		Cut,
		Exit,
		ApeBomb,
		ApeBigBomb,
		ApeBiggerBomb,
		ApeBiggestBomb,
		Egg,
		Ink,
		
		None
	}

	/// <summary>
	/// Read by other pieces to recognise a tile's kind, as MatchTrashTile does when looking for Ice
	/// neighbours.
	/// </summary>
	public MatchType matchType;
	/// <summary>
	/// Energy charged by tileClicked; a negative cost grants energy instead, and a cost above the
	/// current energy refuses the click.
	/// </summary>
	public int cost;
	
	/// <summary>
	/// Seconds from die() until removal; dieByMatch adds 0.15 s of white flash before this window
	/// starts.
	/// </summary>
	public float deathTime = 0.3f;
	public GameObject flyTextPrefab;
	public GameObject nothingFlyTextPrefab;
	public GameObject clickMeTextPrefab;
	
	public bool canClick = true;
	public bool canReplace = true;
	/// <summary>
	/// Counts down while not alive; the sprite only slides during the last deathTime seconds, and
	/// the tile is removed once the counter reaches zero or below.
	/// </summary>
	protected float _deathCounter;
	protected bool _dead;
	
	public Sprite pressedSprite;
	protected Sprite _normalSprite;
	protected Vector3 _oldScale;
	
	/// <summary>
	/// Local offset the sprite eases toward; set while dragging, either as the dragged tile or as
	/// its partner, and reset to zero once neither applies.
	/// </summary>
	protected Vector2 _spriteTarget;
	public Vector2 spriteTarget {
		get {
			return _spriteTarget;
		}
		set {
			_spriteTarget = value;
		}
	}
	
	public string tileID;
	public bool useDatabaseDescription;
	/// <summary>
	/// Seconds a press must be held without becoming a drag before the description tooltip is
	/// shown.
	/// </summary>
	protected float _timeHeldForTooltip = 0.6f;
	protected float _timeHeld = 0.0f;
	public bool showingTooltip {
		get {
			return useDatabaseDescription && _timeHeld >= _timeHeldForTooltip;
		}
	}
	/// <summary>
	/// Update checks this before placing the tooltip, while showingTooltip reads
	/// useDatabaseDescription directly.
	/// </summary>
	protected virtual bool shouldShowTooltip {
		get {
			return useDatabaseDescription;
		}
	}
	
	/// <summary>
	/// Neighbour whose sprite is pushed the opposite way during the current drag; commitTileSwap
	/// uses its cell as the swap destination.
	/// </summary>
	protected MatchTile _partnerTile = null;
	public MatchTile partnerTile {
		get {
			return _partnerTile;
		}
	}
	
	protected bool _movedSincePressed;
	protected Vector2 _heldStartPos;
	protected bool _tileHeld = false;
	/// <summary>
	/// Set on a partner while another tile drags it, so the partner's own Update keeps the mirrored
	/// target instead of resetting it to zero.
	/// </summary>
	protected bool _tileMovedByOtherTile = false;
	protected bool _poisoned;
	/// <summary>
	/// Absorbs one call to die or dieByMatch, then clears itself.
	/// </summary>
	protected bool _invulnerableForOneTurn = false;
	
	//click me!
	protected bool _clickMeActive = false;
	protected GameObject clickMeObj;
	
	public bool movedSincePressed {
		get {
			return _movedSincePressed;
		}
	}
	public bool tileHeld {
		get {
			return _tileHeld;
		}
	}
	public bool tileMovedByOtherTile {
		get {
			return _tileMovedByOtherTile;
		}
		set {
			_tileMovedByOtherTile = value;
		}
	}
	public bool poisoned {
		get {
			return _poisoned;
		}
		set {
			_poisoned = value;
		}
	}
	public bool invulnerableForOneTurn {
		get {
			return _invulnerableForOneTurn;
		}
		set {
			_invulnerableForOneTurn = value;
		}
	}
	
	
	protected float spriteMoveSpeed = 20.0f;
	/// <summary>
	/// Distance, in the tile's local units, the pointer must travel from _heldStartPos before a
	/// press becomes a drag.
	/// </summary>
	protected const float heldMoveThreshold = 0.625f;
	
	public bool dead {
		get {
			return _dead;
		}
	}
	
	public static Color poisonColor = new Color32(255, 0, 255, 255);
	
	protected static string[] _nothingPhrases = {
		"Nothing",
		"Nada",
		"Empty",
		"Zilch"
	};
	
	protected static string[] _noEnergyPhrases = {
		"No\nEnergy",
		"Get\nBattery",
		"Out of\nJuice"
	};
	
	//click me!
	protected virtual bool shouldShowClickMe() {
		return false;
	}
	/// <summary>
	/// Places the prompt as a child at local z -1.3 so it draws in front of the tile; Update
	/// destroys it once shouldShowClickMe returns false.
	/// </summary>
	protected virtual void activateClickMe() {
		_clickMeActive = true;
		clickMeObj = Instantiate(clickMeTextPrefab) as GameObject;
		clickMeObj.transform.parent = transform;
		clickMeObj.transform.localScale = Vector3.one;
		clickMeObj.transform.localPosition = new Vector3(0, 0, -1.3f);
	}
	protected virtual void deactivateClickMe() {
		Destroy(clickMeObj);
		_clickMeActive = false;
	}
	
	public virtual void onObserved() {}
	public virtual void onFlashObserved() {}
	
	/// <summary>
	/// The base type is set before base.init so the piece registers as a tile; the normal
	/// sprite is cached afterwards for tileUp to restore.
	/// </summary>
	public override void init() {
		_type = TILE_TYPE;
		base.init();
		
		_oldScale = transform.localScale;
		
		if (shouldShowClickMe()) {
			activateClickMe();
		}
		
		_normalSprite = _spriteRender.sprite;
	}
	
	/// <summary>
	/// Ready only when the base piece is ready, the tile is either alive or fully dead rather than
	/// mid-countdown, and the sprite has settled at its local origin in x and y.
	/// </summary>
	public override bool isTurnReady() {
		bool returnVal = base.isTurnReady() &&
			(_alive || _dead) &&
			(Vector2)_spriteRender.transform.localPosition == Vector2.zero;
		
		// Logs an error if the tile reports ready while a death countdown is still positive.
		if (returnVal && _deathCounter > 0.0f) {
			Debug.LogError("WHOA!");
		}
		
		return returnVal;
	}
	
	public override void die() {
		// An invulnerable tile spends its protection instead of dying.
		if (_invulnerableForOneTurn) {
			_invulnerableForOneTurn = false;
		} else {
			if (_alive) {
				_alive = false;
				_deathCounter = deathTime;
				
				// The sprite is hidden at once, and the counter starts at deathTime, so with the
				// default 0.3 the tile is removed about 0.3 s later.
				_spriteRender.enabled = false;
			}
		}
	}
	
	public virtual void dieByMatch() {
		if (_invulnerableForOneTurn) {
			_invulnerableForOneTurn = false;
		} else {
			if (_alive) {
				_alive = false;
				// The extra 0.15 s holds the white-flashed sprite in place first; Update starts
				// sliding it only when the counter drops to deathTime.
				_deathCounter = deathTime + 0.15f;
				
				_spriteRender.material.SetFloat("_UsePureColor", 1.0f);
				_spriteRender.material.SetColor("_PureColor", Color.white);
			}
		}
	}
	
	public void briefGlitch() {
		_spriteRender.material.SetFloat("_UsePureColor", 1.0f);
		_spriteRender.material.SetColor("_PureColor", Color.white);
		// Invoke calls endBriefGlitch by name after 0.5 s.
		Invoke("endBriefGlitch", 0.5f);
	}
	public void endBriefGlitch() {
		// A tile that died by match in the meantime keeps its white flash.
		if (_alive) {
			_spriteRender.material.SetFloat("_UsePureColor", 0.0f);
		}
	}
	
	public virtual void updateColor() {
		if (_poisoned) {
			_spriteRender.color = poisonColor;
		} else {
			_spriteRender.color = Color.white;
		}
	}
	
	public virtual void onSwap(MatchTile partnerTile) {
	
	}
	
	// Update is called once per frame
	override public void Update() {
		base.Update();
		
		//click me!
		if (_clickMeActive && !shouldShowClickMe()) {
			deactivateClickMe();
		}
		
		updateColor();
		
		// Dying or dead tiles only run the countdown and skip all input handling.
		if (!_alive) {
			_deathCounter -= Time.deltaTime;
			
			if (_deathCounter <= deathTime && _deathCounter > 0.0f) {
				Vector2 newPos = Vector2.MoveTowards(_spriteRender.transform.localPosition, _spriteTarget, Time.deltaTime * spriteMoveSpeed * 2.0f);
				_spriteRender.transform.localPosition = new Vector3(newPos.x, newPos.y, _spriteRender.transform.localPosition.z);
			}
			// _dead is set before removal so isTurnReady treats the tile as finished.
			if (_deathCounter <= 0.0f) {
				_dead = true;
				MatchManager.instance.removeFromGame(this);
			}
			return;
		}
		
		Vector2 target = _spriteTarget;
		Vector2 current = _spriteRender.transform.localPosition;
		
		// While the tile is held without a pressed sprite, the drawn sprite carries a lift of
		// (-0.0625, 0.0625); adding (0.0625, -0.0625) back compares the unlifted position with the
		// target.
		if (_tileHeld && pressedSprite == null) {
			current = current - new Vector2(-0.0625f, 0.0625f);
		}
		// Drag targets lie on one axis, so a sprite off both axes of its target is first pulled to
		// the origin. For example, going from (0, 3) toward (2, 0), it heads to (0, 0) first and
		// then along x.
		if (current.x != _spriteTarget.x && current.y != _spriteTarget.y) {
			target = Vector2.zero;
		}
		
		if (_tileHeld && pressedSprite == null) {
			target = target + new Vector2(-0.0625f, 0.0625f);
		}
		
		Vector2 newPos2 = Vector2.MoveTowards(_spriteRender.transform.localPosition, target, Time.deltaTime * spriteMoveSpeed);
		_spriteRender.transform.localPosition = new Vector3(newPos2.x, newPos2.y, _spriteRender.transform.localPosition.z);
		
		// Until the drag threshold is crossed, holding counts toward the tooltip delay; crossing
		// it switches the game to SWAPPING_STATE and resets the delay.
		if (!_movedSincePressed && _tileHeld) {
			Vector3 inverseLocalMouse = transform.InverseTransformPoint(InputCamera.main.ScreenToWorldPoint(InputMan.mousePosition));
			
			if (Vector2.Distance(inverseLocalMouse, _heldStartPos) >= heldMoveThreshold) {
				_movedSincePressed = true;
				MatchManager.instance.currentState = MatchManager.GameState.SWAPPING_STATE;
			}
			
			if (!_movedSincePressed) {
				_timeHeld += Time.deltaTime;
				
			} else {
				_timeHeld = 0.0f;
				
			}
		} else {
			_timeHeld = 0.0f;
		}
		if (shouldShowTooltip && MatchManager.instance.currentState == MatchManager.GameState.RUN_STATE && _timeHeld >= _timeHeldForTooltip) {
			
			// X is clamped to -7.125..20.875. On the row where gridPos.y equals gridHeight - 1,
			// the tooltip instead sits level with the tile, 12.75 units toward the grid's middle
			// column.
			float newTooltipX = Mathf.Clamp(transform.position.x, -7.125f, 20.875f);
			float tooltipYOffset = 6.0f;
			if (gridPos.y == MatchManager.instance.gridHeight - 1) {
				tooltipYOffset = 0.0f;
				if (gridPos.x > MatchManager.instance.gridWidth / 2) {
					newTooltipX = transform.position.x - 9.75f - 3.0f;
				} else {
					newTooltipX = transform.position.x + 9.75f + 3.0f;
				}
			}
			
			// short descriptions use the small tooltip
			string description = TileDatabase.getAttribute(tileID, "Description");
			string formattedDescription = MatchManager.instance.tooltipText.FormatText(description);
			// The line count comes from FormatText's output split on newlines, but the unformatted
			// description is what gets assigned to the chosen text mesh before Commit.
			int linesInDescription = formattedDescription.Split(new char[]{'\n'}).Length;
			
			GameObject tooltipObject = MatchManager.instance.tooltip;
			tk2dTextMesh tooltipText = MatchManager.instance.tooltipText;
			
			if (linesInDescription < 3) {
				tooltipObject = MatchManager.instance.smallTooltip;
				tooltipText = MatchManager.instance.smallTooltipText;
			}
			
			tooltipText.text = TileDatabase.getAttribute(tileID, "Description");
			tooltipText.Commit();
			tooltipObject.transform.position = new Vector3(newTooltipX, transform.position.y + tooltipYOffset, tooltipObject.transform.position.z);
			tooltipObject.SetActive(true);
		}
		
		// During a drag, the dominant axis of the pointer's offset from the press point picks the
		// direction; a tie goes vertical.
		if (_movedSincePressed && _tileHeld) {
			Vector3 mousePos = transform.InverseTransformPoint(InputCamera.main.ScreenToWorldPoint(InputMan.mousePosition));
			mousePos -= (Vector3)_heldStartPos;
			bool moveVertically = true;
			if (Mathf.Abs(mousePos.y) < Mathf.Abs(mousePos.x)) {
				moveVertically = false;	
			}
			if (moveVertically) {
				// The previous partner is released first, so it returns to its origin if the drag
				// changes direction.
				if (_partnerTile != null) {
					_partnerTile.tileMovedByOtherTile = false;
				}
				
				// The offset is clamped to ±3, and the partner is the neighbour one cell that way,
				// or none if that cell is off the grid or the offset is exactly zero. For example,
				// an offset of (1, 4) gives newY 3 and the partner at gridPos.y + 1; the partner's
				// target becomes (0, -3) and this tile's target becomes (0, 3).
				float newY = Mathf.Clamp(mousePos.y, -3, 3);
				if (newY > 0) {
					if (MatchManager.instance.inGrid(new Vector2(_gridPos.x, _gridPos.y + 1))) {
						_partnerTile = MatchManager.instance.getTile(new Vector2(_gridPos.x, _gridPos.y + 1));
					} else {
						_partnerTile = null;
					}
				} else if (newY < 0) {
					if (MatchManager.instance.inGrid(new Vector2(_gridPos.x, _gridPos.y - 1))) {
						_partnerTile = MatchManager.instance.getTile(new Vector2(_gridPos.x, _gridPos.y - 1));
					} else {
						_partnerTile = null;
					}
				} else {
					_partnerTile = null;
				}
				if (_partnerTile != null) {
					_partnerTile.spriteTarget = new Vector2(0, -newY);
					_partnerTile.tileMovedByOtherTile = true;
				}
				_spriteTarget = new Vector2(0, newY);
			} else {
				if (_partnerTile) {
					_partnerTile.tileMovedByOtherTile = false;
				}
				
				float newX = Mathf.Clamp(mousePos.x, -3, 3);
				if (newX > 0) {
					if (MatchManager.instance.inGrid(new Vector2(_gridPos.x + 1, _gridPos.y))) {
						_partnerTile = MatchManager.instance.getTile(new Vector2(_gridPos.x + 1, _gridPos.y));
					} else {
						_partnerTile = null;
					}
				} else if (newX < 0) {
					if (MatchManager.instance.inGrid(new Vector2(_gridPos.x - 1, _gridPos.y))) {
						_partnerTile = MatchManager.instance.getTile(new Vector2(_gridPos.x - 1, _gridPos.y));
					} else {
						_partnerTile = null;
					}
				} else {
					_partnerTile = null;
				}
				if (_partnerTile != null) {
					_partnerTile.spriteTarget = new Vector2(-newX, 0);
					_partnerTile.tileMovedByOtherTile = true;
				}
				_spriteTarget = new Vector2(newX, 0);
			}
		}
		// With no drag holding this tile, its sprite is sent back to the origin.
		if (!_tileHeld && !_tileMovedByOtherTile) {
			_spriteTarget = Vector2.zero;
		}
		
	}
	
	/// <summary>
	/// Returns true only when a release moved this tile to a new cell. tileUp clears the hold
	/// flags, but _spriteTarget still holds the drag offset until the next Update.
	/// </summary>
	public virtual bool commitTileSwap() {
		if (_tileHeld && _movedSincePressed) {
			if (_partnerTile != null) {
				_partnerTile.tileMovedByOtherTile = false;
			}
			tileUp();
			
			// A release within ±1.5 of the origin on both axes snaps back without swapping.
			if (inTileBounds()) {
				return false;
			}
			
			_lastMoveTime = Time.time;
			// With a partner, its cell is the destination and its lastMoveTime is stamped as well;
			// without one, the destination is read from the drag offset.
			if (_partnerTile != null) {
				_nextPoint = _partnerTile.gridPos;
				_partnerTile.lastMoveTime = Time.time;
			} else if (_spriteTarget.x < -1.5f) {
				_nextPoint = new Vector2(_gridPos.x - 1, _gridPos.y);
			} else if (_spriteTarget.x > 1.5f) {
				_nextPoint = new Vector2(_gridPos.x + 1, _gridPos.y);
			} else if (_spriteTarget.y < 1.5f) {
				_nextPoint = new Vector2(_gridPos.x, _gridPos.y - 1);
			} else if (_spriteTarget.y > 1.5f) {
				_nextPoint = new Vector2(_gridPos.x, _gridPos.y + 1);
			} else {
				return false;
			}
			
			// A destination off the grid cancels the move and keeps the tile in its own cell.
			if (!MatchManager.instance.inGrid(_nextPoint)) {
				_nextPoint = _gridPos;
				return false;
			}
			
			Vector2 tmpPos = MatchManager.instance.toActualCoord(_nextPoint);
			
			// The partner takes this tile's coordinates and cell. Its sprite's world position is
			// then restored, so the sprite stays where it was drawn and Update eases it into the
			// new cell.
			if (_partnerTile != null) {
				Vector3 prevPartnerTilePos = _partnerTile.spriteRender.transform.position;
				_partnerTile.x = x;
				_partnerTile.y = y;
				_partnerTile.gridPos = _gridPos;
				_partnerTile.nextPoint = _gridPos;
				_partnerTile.spriteRender.transform.position = prevPartnerTilePos;
			}
			
			// Same for this tile: its sprite keeps its world position and slides from there.
			Vector3 prevMoveTilePos = _spriteRender.transform.position;
			x = tmpPos.x;
			y = tmpPos.y;
			_gridPos = _nextPoint;
			_spriteRender.transform.position = prevMoveTilePos;
			
			// Both tiles are notified only after both positions are updated.
			onSwap(_partnerTile);
			if (_partnerTile != null) {
				_partnerTile.onSwap(this);
			}
			return true;
		}
		return false;
	}
	
	protected bool inTileBounds() {
		return (_spriteTarget.x >= -1.5f && _spriteTarget.x <= 1.5f
				&& _spriteTarget.y >= -1.5f && _spriteTarget.y <= 1.5f);
	}
	
	public virtual void tileDown() {
		if (_tileHeld) {
			Debug.Log("IT HAPPENED");
			return;
		}
		
		_tileHeld = true;
		
		_movedSincePressed = false;
		
		Vector3 mouseWorldPos = InputCamera.main.ScreenToWorldPoint(InputMan.mousePosition);
		// The press point is stored in the tile's local space, the same space Update measures drag
		// offsets in.
		_heldStartPos = transform.InverseTransformPoint(mouseWorldPos);
		
		// Moves the held tile forward in depth; tileUp restores 0.
		z = -0.25f;
		
		if (pressedSprite != null) {
			_spriteRender.sprite = pressedSprite;
		}
		
		// The single shared drop shadow becomes a child of the sprite, offset by (-0.1875,
		// 0.1875), drawn just behind it, and given the same sprite.
		SpriteRenderer dropShadow = MatchManager.instance.heldTileDropShadow;
		dropShadow.transform.parent = _spriteRender.transform;
		dropShadow.transform.localPosition = new Vector3(-0.1875f, 0.1875f, 0.05f);
		dropShadow.sprite = _spriteRender.sprite;
		dropShadow.enabled = true;
	}
	
	/// <summary>
	/// Ends a hold without swapping and frees the partner so it returns to its origin.
	/// </summary>
	public virtual void cancelTileHeld() {
		tileUp();
		if (_partnerTile != null) {
			_partnerTile.tileMovedByOtherTile = false;
		}
	}
	
	/// <summary>
	/// Mirrors only commitTileSwap's bounds test; the grid check there can still refuse the swap.
	/// </summary>
	public virtual bool willTileSwapOnCommit() {
		return !inTileBounds();
	}
	
	public virtual void tileUp() {
		_tileHeld = false;
		
		_movedSincePressed = false;
		
		// Hands the shared shadow back to the manager so it stops following this tile's sprite.
		SpriteRenderer dropShadow = MatchManager.instance.heldTileDropShadow;
		dropShadow.transform.parent = MatchManager.instance.transform;
		dropShadow.enabled = false;
		
		if (pressedSprite != null) {
			_spriteRender.sprite = _normalSprite;
		}
		
		z = 0.0f;
	}
	
	public virtual void tileClicked() {
		if (!canClick || !MatchManager.instance.playerCanMove) {
			return;
		}
		// With too little energy, the energy display pulses, a random no-energy phrase appears
		// 0.75 below the tile, and activateTile is not called.
		if (MatchManager.instance.energy < cost) {
			MatchManager.instance.resourcesText.startPulse();
			if (Tutorial.instance != null) {
				Tutorial.instance.onOutOfEnergy();
			}
			
			GameObject flyText = Instantiate(nothingFlyTextPrefab) as GameObject;
			FlyText thisText = flyText.GetComponent<FlyText>();
			flyText.transform.position = new Vector3(transform.position.x, transform.position.y - 0.75f, flyText.transform.position.z);
			thisText.setText(_noEnergyPhrases.getRandom() as string);
			
			return;
		}
		// A positive cost is deducted and shown, for example as "3e", on text that flies to the
		// energy display.
		if (cost > 0) {
			MatchManager.instance.energy -= cost;
			GameObject flyText = Instantiate(flyTextPrefab) as GameObject;
			FlyText thisText = flyText.GetComponent<FlyText>();
			
			float realYOffset = 0;
			
			flyText.transform.position = new Vector3(transform.position.x, transform.position.y + realYOffset, flyText.transform.position.z);
			
			thisText.target = MatchManager.instance.energyText.gameObject;
			thisText.setText(string.Format("{0}e", cost));
		} else if (cost < 0) {
			MatchManager.instance.energy -= cost;
			GameObject flyText = Instantiate(flyTextPrefab) as GameObject;
			FlyText thisText = flyText.GetComponent<FlyText>();
			
			float realYOffset = 0;
			
			flyText.transform.position = new Vector3(transform.position.x, transform.position.y + realYOffset, flyText.transform.position.z);
			
			thisText.target = MatchManager.instance.energyText.gameObject;
			thisText.setText(string.Format("+{0}e", -cost));
		}
		activateTile();
	}
	
	/// <summary>
	/// This default effect shows a random "nothing" phrase 0.75 above the tile and plays the
	/// nothing sound; subclasses replace it.
	/// </summary>
	public virtual void activateTile() {
		if (Tutorial.instance != null) {
			Tutorial.instance.onNothingActivated();
		}
		GameObject flyText = Instantiate(nothingFlyTextPrefab) as GameObject;
		FlyText thisText = flyText.GetComponent<FlyText>();
		
		float realYOffset = 0.75f;
		
		flyText.transform.position = new Vector3(transform.position.x, transform.position.y + realYOffset, flyText.transform.position.z);
		
		thisText.setText(_nothingPhrases.getRandom() as string);
		MatchManager.instance.playNothingSound();
	}
}

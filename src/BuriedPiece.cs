using UnityEngine;

/// <summary>
/// Something buried under a dungeon node, hidden until the dig program digs it up. onDig starts
/// it coming up through the node, and finishDig runs once it is fully shown; startDeath fades a
/// piece that is used up and takes it off the grid. Neighbouring nodes show its iconSprite among
/// their symbols.
/// </summary>
public class BuriedPiece : GridPiece {
	/// <summary>
	/// Alpha per second while coming up and while fading out at death.
	/// </summary>
	protected const float APPEAR_SPEED = 2.0f;
	protected const float DEATH_FADE_SPEED = 4.0f;

	public Sprite iconSprite;

	protected DungeonComputerNode _digNode;
	protected bool _appearing;
	protected bool _dying;

	/// <summary>
	/// True once the piece shows above its node and is no longer coming up.
	/// </summary>
	public bool visible {
		get {
			return _spriteRender != null && alpha > 0.0f && !_appearing;
		}
	}

	public override void initType() {
		_type |= BURIED_TYPE;
	}

	/// <summary>
	/// The grid waits while the piece comes up, so nothing moves before finishDig has run.
	/// </summary>
	public override bool isTurnReady() {
		return base.isTurnReady() && !_appearing;
	}

	/// <summary>
	/// A piece already in view is finished at once; a hidden one starts coming up.
	/// </summary>
	public virtual void onDig() {
		if(!_alive) {
			return;
		}
		_digNode = GridManager.instance.currentNode(_gridPos) as DungeonComputerNode;
		if(isVisible) {
			finishDig();
		} else {
			_appearing = true;
		}
	}

	/// <summary>
	/// A plain buried piece, such as a decoy, simply stays in view once dug up.
	/// </summary>
	public virtual void finishDig() {
		alpha = 1.0f;
	}

	/// <summary>
	/// The piece stops counting at once and leaves the grid when it has faded out.
	/// </summary>
	public void startDeath() {
		_alive = false;
		_appearing = false;
		_dying = true;
	}

	public override void Update() {
		base.Update();

		if(_appearing) {
			alpha = Mathf.Min(alpha + Time.deltaTime * APPEAR_SPEED, 1.0f);
			// Cleared before finishDig, which may open windows or leave the level.
			if(alpha >= 1.0f) {
				_appearing = false;
				finishDig();
			}
		}

		if(_dying) {
			alpha = Mathf.Max(alpha - Time.deltaTime * DEATH_FADE_SPEED, 0.0f);
			if(alpha <= 0.0f) {
				_dying = false;
				GridManager.instance.removeFromGame(this);
			}
		}
	}

	/// <summary>
	/// Ranks spawn cells when a mission places buried pieces in sorted order: cells with a node come
	/// first, since only a node can be dug.
	/// </summary>
	public virtual int comparePoints(Vector2 point1, Vector2 point2) {
		bool hasNode1 = GridManager.instance.currentNode(point1) != null;
		bool hasNode2 = GridManager.instance.currentNode(point2) != null;
		if(hasNode1 && !hasNode2) {
			return -1;
		} else if(!hasNode1 && hasNode2) {
			return 1;
		}
		return 0;
	}
}

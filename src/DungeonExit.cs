/*
 * Buried exit piece that ends the level when dug up. revealExit activates it fully transparent.
 * Update then waits until its node reports nodeIsTurnedForward, makes the exit opaque, notifies
 * the node and starts a cosine flash. Digging a visible exit calls finishDig, which asks the
 * dungeon manager to leave the level. Digging a hidden exit only marks it as appearing on its
 * node.
 */
using UnityEngine;
 
public class DungeonExit : BuriedPiece {
	
	protected float _startFlashTime;
	protected float _flashAmplitude;
	protected bool _flashing;
	protected float _omega;
	
	protected bool _waitingToRevealExit;
	
	public float flashPeriod = 1.0f;
	
	public override void initType () {
		// Adds EXIT_TYPE to the existing flags before the base initType runs.
		_type |= GridPiece.EXIT_TYPE;
		base.initType ();
	}
	
public override void Start () {
		base.Start ();
		// An exit already fully visible at start puts its node in the idle animation and has it
		// wait one frame before activating.
		if (alpha == 1.0f) {
			(GridManager.instance.currentNode(_gridPos) as DungeonComputerNode).playAnim("NodeIdle");
			(GridManager.instance.currentNode(_gridPos) as DungeonComputerNode).waitOneFrameToActivate = true;
			
		}
	}
	
	public void startFlash () {
		_startFlashTime = Time.time;
		_flashAmplitude = alpha;
		_flashing = true;
		// One full cycle per flashPeriod seconds; with the default 1.0 this is 2π radians per
		// second.
		_omega = Mathf.PI * 2.0f / flashPeriod;
	}
	
	public override void Update () {
		base.Update();
		
		if (_waitingToRevealExit && (GridManager.instance.currentNode(_gridPos) as DungeonComputerNode) != null && (GridManager.instance.currentNode(_gridPos) as DungeonComputerNode).nodeIsTurnedForward) {
			_waitingToRevealExit = false;
			alpha = 1.0f;
			(GridManager.instance.currentNode(_gridPos) as DungeonComputerNode).justRevealedExit();
			startFlash();
		}
		
		if (_flashing) {
			float currTime = Time.time - _startFlashTime;
			// Alpha swings between 0.1 and amplitude+0.1, capped at 1. With amplitude 1 it starts
			// at 1.1, clamped to 1, drops to 0.1 half a period later, then rises again.
			float newAlpha = _flashAmplitude * (Mathf.Cos(currTime * _omega) + 1.0f) / 2.0f + 0.1f;
			if (newAlpha > 1.0f) {
				newAlpha = 1.0f;
			}
			alpha = newAlpha;
			
		}
	}
	
	public void revealExit () {
		//awake may not have been called yet
		_waitingToRevealExit = true;
		gameObject.SetActive(true);
		alpha = 0.0f;
		// Derives _gridPos from x and y here so the node lookups below work before the piece's own
		// setup has run.
		_gridPos = GridManager.instance.toGridCoord(x, y);
		
		GridManager.instance.currentNode(_gridPos).unsiphonNode();
		GridManager.instance.currentNode(_gridPos).updateDistText();
		//make sure it's node text says distance whatever instead of nothing
	}
	
	public override void onDig () {
		if (!_alive) {
			return;
		}
		if (isVisible) {
			finishDig();
		} else {
			_appearing = true;
			_digNode = GridManager.instance.currentNode(_gridPos) as DungeonComputerNode;
		}
	}
	
	public override void finishDig () {
		if (DungeonGridManager.dungInstance != null) {
			DungeonGridManager.dungInstance.exitLevel();
		}
	}
}

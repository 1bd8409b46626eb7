/*
 * On the first turn the player stands on this piece's cell, it stops the player there and spawns
 * one error window at a fixed offset from the piece. It then fills in the window's text and
 * removes the piece.
 */
using UnityEngine;
using System;

public class ErrorWindowSpawner : GridPiece {
	public GameObject errorWindowPrefab;
	public Vector3 errorWindowLocalPos;
	public string errorWindowText = String.Empty;

	protected bool _spawnedErrorWindow;
	protected Vector3 _errorWindowRelativePos;

	void Awake () {
		// The offset is kept relative to this piece's position, e.g. piece at (2,1,0) and window
		// at (3,3,0) give (1,2,0), and that offset is added back when spawning.
		_errorWindowRelativePos = errorWindowLocalPos - transform.localPosition;
	}

	public override void performTurn () {
		if (_spawnedErrorWindow) {
			return;
		}

		bool doesContainPlayer = false;
		foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(_gridPos)) {
			if (piece.hasType(Player.PLAYER_TYPE)) {
				doesContainPlayer = true;
				break;
			}
		}

		if (doesContainPlayer) {
			// Dropping path following and pinning nextPoint to this cell makes the player's turn
			// end on the spawner before the window appears.
			GridManager.instance.player.followingPath = false;
			GridManager.instance.player.nextPoint = _gridPos;
			GridManager.instance.player.endTurn();

			GameObject windowGameObj = Instantiate(errorWindowPrefab) as GameObject;
			windowGameObj.transform.parent = GridManager.instance.transform;
			windowGameObj.transform.localScale = Vector3.one;
			windowGameObj.transform.localPosition = transform.localPosition + _errorWindowRelativePos;

			if (windowGameObj.GetComponent<ErrorWindow>() != null) {
				windowGameObj.GetComponent<ErrorWindow>().errorText.text = errorWindowText;
				windowGameObj.GetComponent<ErrorWindow>().errorText.Commit();
			}

			// Set before die() so that any later performTurn call returns at once.
			_spawnedErrorWindow = true;
			die();
		}
	}
}

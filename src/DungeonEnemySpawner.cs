/*
 * Keeps one enemy of a prefab type alive on the spawner's own tile. Start creates the first enemy
 * at the spawner's position without adding it to the grid. After that enemy is gone or dead,
 * performTurn spawns a replacement, registers it with the grid, and plays a sound and a zap
 * effect. Spawning pauses while the player is on the tile and for one turn after the player
 * leaves.
 */
using UnityEngine;

public class DungeonEnemySpawner : Enemy {

	public GameObject enemyToSpawnPrefab;
	public GameObject smallZapPrefab;
	protected GridPiece _ourEnemy;
	
	public AudioClip spawnSound;
	protected bool _lastTurnPlayerOnTile;
	
	public override void Start () {
		base.Start ();
		
		// Shifts the sprite to local x -0.375 while keeping its y and z.
		_spriteRender.transform.localPosition = new Vector3(-0.375f, _spriteRender.transform.localPosition.y, _spriteRender.transform.localPosition.z);
		
		GameObject enemy = Instantiate(enemyToSpawnPrefab) as GameObject;
		enemy.transform.parent = GridManager.instance.transform;
		enemy.transform.localScale = Vector3.one;
		_ourEnemy = enemy.GetComponent<GridPiece>();
		_ourEnemy.x = x;
		_ourEnemy.y = y;
		_ourEnemy.initType();
	}
	
	/// <summary>
	/// Path ordering follows the spawned prefab's own Enemy comparison rather than the spawner's.
	/// </summary>
	public override int comparePoints (Vector2 point1, Vector2 point2) {
		return enemyToSpawnPrefab.GetComponent<Enemy>().comparePoints(point1, point2);
	}
	
	/// <summary>
	/// Left empty, so the base initType does not run for the spawner.
	/// </summary>
	public override void initType () {
	}
	
	protected override bool shouldAppear () {
		return true;
	}
	
	public override void performTurn () {
		if (_ourEnemy != null && _ourEnemy.alive) {
			return;
		}
		
		bool occupied = false;
		
		foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(_gridPos)) {
			if (piece.hasType(GridPiece.PLAYER_TYPE)) {
				occupied = true;
			}
		}
		
		//spawn a new enemy only if the player is not on this point and was not on it last turn
		if (occupied || _lastTurnPlayerOnTile) {
			// The flag is updated on both paths. Example: the player is on the tile in turn 1
			// (blocked), leaves in turn 2 (blocked by last turn's flag), and the spawn happens in
			// turn 3.
			_lastTurnPlayerOnTile = occupied;
			return;
		}
		_lastTurnPlayerOnTile = occupied;
		GameObject enemy = Instantiate(enemyToSpawnPrefab) as GameObject;
		enemy.transform.parent = GridManager.instance.transform;
		enemy.transform.localScale = Vector3.one;
		_ourEnemy = enemy.GetComponent<GridPiece>();
		_ourEnemy.x = x;
		_ourEnemy.y = y;
		_ourEnemy.initType();
		GridManager.instance.addToCurrentGrid(_ourEnemy);
		audio.PlayOneShot(spawnSound);
		
		// The zap appears one sorting step below the new enemy and one unit back along z.
		Instantiate(smallZapPrefab, _ourEnemy.transform.position - Vector3.up * SORTING_SPACING - Vector3.forward, Quaternion.identity);
	}
}

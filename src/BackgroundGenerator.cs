using UnityEngine;

/// <summary>
/// Lays out tiles by sliding them in from the right, then top, then bottom until they touch placed
/// tiles.
/// </summary>
public class BackgroundGenerator : MonoBehaviour 
{
	public GameObject[] backgroundPieces;
	public GameObject[] _currentBackgroundBag;
	protected int _currentBackgroundIndex;
	public Color tileColor = Color.white;
	public int gridWidth = 16;
	public int gridHeight = 10;
	public float[] rotationPossibilities = new float[] { 0f, 90f, -90f, 180f };

	public const int TILE_SIZE = 2;
	
	protected GameObject nextPiece()
	{
		// Pieces come from a shuffled bag, so each piece appears twice per bag before any repeats.
		if (_currentBackgroundBag == null || _currentBackgroundIndex >= _currentBackgroundBag.Length)
			nextBackgroundBag();
		return _currentBackgroundBag[_currentBackgroundIndex++];
	}
	
	protected void nextBackgroundBag()
	{
		_currentBackgroundIndex = 0;
		// Twice the piece count: with 3 pieces the bag holds 6, indices 0 to 5 taking piece i % 3.
		_currentBackgroundBag = new GameObject[2 * backgroundPieces.Length];
		for (int i = 0; i < _currentBackgroundBag.Length; i++)
		{
			// we want double the tiles represented
			_currentBackgroundBag[i] = backgroundPieces[i % backgroundPieces.Length];
		}
		GlobalFuncs.shuffle(_currentBackgroundBag);
	}
	
	// Use this for initialization
	void Start () 
	{
		// Without a hub manager the background is always generated; with one, only when
		// levelProcBg is set.
		if (PersistentHubManager.instance != null &&
		    !PersistentHubManager.instance.levelProcBg)
			return;
		generateBackground();
	}

	protected void generateBackground()
	{
		// from the right, fire a beam of tiles until one collides into something or we reach our quota.
		// ditto with us firing tiles beams from the top and the bottom as well.
		// this best effort algorithm should produce some cool bgs.
		bool _going = true;
		// A pass ends after SLACK tiles in a row collide at the entry column. Any placement resets
		// SLACK to 3, so a pass stops after 3 more misses.
		int SLACK = 5;

		while (_going)
		{
			// RIGHT
			GameObject target = Instantiate(nextPiece()) as GameObject;
			(target.renderer as SpriteRenderer).color = tileColor;
			target.transform.parent = transform;
			target.transform.localScale = Vector3.one;
			int ourY = Random.Range(0, gridHeight);

			// The beam starts one column past the grid, at i = gridWidth, and steps left to column
			// 0.
			for (int i = gridWidth; i >= 0; i--)
			{
				Vector2 pos = toActualCoord(new Vector2(i, ourY));
				target.transform.position = new Vector3(pos.x, pos.y, transform.position.z - 0.1f);

				// find out if it would be in a collision
				bool _collided = false;
				foreach (BoxCollider2D c in target.GetComponents<BoxCollider2D>())
				{
					// Tests each box collider's world bounds against the Background layer,
					// ignoring the tile's own colliders.
					Vector2 aPoint = c.bounds.min;
					Vector2 bPoint = c.bounds.max;
					
					foreach (Collider2D col in Physics2D.OverlapAreaAll(aPoint, bPoint, 1 << LayerMask.NameToLayer("Background")))
					{
						// if the collider is our own gameObject ignore it.
						if (col.gameObject == target)
							continue;
						// otherwise, either way, we should go to the next point.
						_collided = true;
					}
				}
				if (_collided)
				{
					// Colliding at the entry point means there is no room in this row, so the tile
					// is dropped and the slack shrinks.
					if (i == gridWidth)
					{
						Destroy(target);
						SLACK--;
						if (SLACK <= 0)
						{
							_going = false;
						}
					}
					else
					{
						// we want to replace it, but first make the SLACK bigger
						SLACK = 3;

						// Otherwise the tile steps back one cell to the last free position.
						Vector2 posP = toActualCoord(new Vector2(i+1, ourY));
						target.transform.position = new Vector3(posP.x, posP.y, transform.position.z - 0.1f);
					}
					break;
				}
			}
		}

		// DOWN
		_going = true;
		SLACK = 5;
		while (_going)
		{
			// DOWN, but essentially the same
			GameObject target = Instantiate(nextPiece()) as GameObject;
			(target.renderer as SpriteRenderer).color = tileColor;
			target.transform.parent = transform;
			target.transform.localScale = Vector3.one;
			// Named ourY but picks a column; this pass and the next walk along the vertical axis.
			int ourY = Random.Range(0, gridWidth);

			for (int i = gridHeight; i >= 0; i--)
			{
				Vector2 pos = toActualCoord(new Vector2( ourY, i));
				target.transform.position = new Vector3(pos.x, pos.y, transform.position.z - 0.1f);
				
				// find out if it would be in a collision
				bool _collided = false;
				foreach (BoxCollider2D c in target.GetComponents<BoxCollider2D>())
				{
					Vector2 aPoint = c.bounds.min;
					Vector2 bPoint = c.bounds.max;
					
					foreach (Collider2D col in Physics2D.OverlapAreaAll(aPoint, bPoint, 1 << LayerMask.NameToLayer("Background")))
					{
						// if the collider is our own gameObject ignore it.
						if (col.gameObject == target)
							continue;
						// otherwise, either way, we should go to the next point.
						_collided = true;
					}
				}
				if (_collided)
				{
					if (i == gridHeight)
					{
						Destroy(target);
						SLACK--;
						if (SLACK <= 0)
						{
							_going = false;
						}
					}
					else
					{
						// we want to replace it, but first make the SLACK bigger
						SLACK = 3;
						
						Vector2 posP = toActualCoord(new Vector2(ourY, i+1));
						target.transform.position = new Vector3(posP.x, posP.y, transform.position.z - 0.1f);
					}
					break;
				}
			}
		}

		// UP
		_going = true;
		SLACK = 5;
		while (_going)
		{

			// UP
			GameObject target = Instantiate(nextPiece()) as GameObject;
			(target.renderer as SpriteRenderer).color = tileColor;
			target.transform.parent = transform;
			target.transform.localScale = Vector3.one;
			int ourY = Random.Range(0, gridWidth);

			// This pass starts at row 0 and walks up, so the step back is i - 1.
			for (int i = 0; i < gridHeight; i++)
			{
				Vector2 pos = toActualCoord(new Vector2( ourY, i));
				target.transform.position = new Vector3(pos.x, pos.y, transform.position.z - 0.1f);
				
				// find out if it would be in a collision
				bool _collided = false;
				foreach (BoxCollider2D c in target.GetComponents<BoxCollider2D>())
				{
					Vector2 aPoint = c.bounds.min;
					Vector2 bPoint = c.bounds.max;
					
					foreach (Collider2D col in Physics2D.OverlapAreaAll(aPoint, bPoint, 1 << LayerMask.NameToLayer("Background")))
					{
						// if the collider is our own gameObject ignore it.
						if (col.gameObject == target)
							continue;
						// otherwise, either way, we should go to the next point.
						_collided = true;
					}
				}
				if (_collided)
				{
					if (i == 0)
					{
						Destroy(target);
						SLACK--;
						if (SLACK <= 0)
						{
							_going = false;
						}
					}
					else
					{
						// we want to replace it, but first make the SLACK bigger
						SLACK = 3;
						
						Vector2 posP = toActualCoord(new Vector2(ourY, i-1));
						target.transform.position = new Vector3(posP.x, posP.y, transform.position.z - 0.1f);
					}
					break;
				}
			}
		}

		// after all that, remove the colliders.
		foreach (GameObject p in GameObject.FindGameObjectsWithTag("Background"))
		{
			foreach (Collider2D cd in p.GetComponents<Collider2D>())
			{
				Destroy(cd);
			}
		}
	}

	protected Vector2 toActualCoord(Vector2 point)
	{
		// Puts grid origin 3/8 of the width left of centre and half the height below. With 16 by
		// 10 and tile size 2, cell (0,0) maps to (-12,-10).
		return new Vector2(
			point.x * TILE_SIZE - ( 3 * gridWidth*TILE_SIZE / 8), point.y * TILE_SIZE - (gridHeight * TILE_SIZE / 2)
			);
	}
}

using UnityEngine;

/// <summary>
/// Treasure hidden on a mission node, shown when its node is siphoned. Its own copy of
/// statusBarSpritePrefab, showing the treasure's sprite, stands for it in the mission's status
/// bar.
/// </summary>
public class Treasure : GridPiece {
	/// <summary>
	/// Alpha per second while a taken treasure fades out.
	/// </summary>
	protected const float TAKEN_FADE_SPEED = 2.0f;

	public GameObject statusBarSpritePrefab;

	protected GameObject _statusBarSprite;
	public GameObject statusBarSprite {
		get { return _statusBarSprite; }
	}

	protected bool _taken;

	public override void initType() {
		_type = TREASURE_TYPE;
	}

	public override void Start() {
		base.Start();
		_statusBarSprite = Instantiate(statusBarSpritePrefab) as GameObject;
		_statusBarSprite.GetComponentInChildren<SpriteRenderer>().sprite = _spriteRender.sprite;
	}

	/// <summary>
	/// Shows the treasure on its node. A taken treasure then fades out and leaves the grid, so the
	/// mission counts one treasure fewer.
	/// </summary>
	public void appear(bool taken) {
		alpha = 1.0f;
		_taken = taken;
	}

	public override void Update() {
		base.Update();
		if(_taken) {
			alpha = Mathf.Max(alpha - Time.deltaTime * TAKEN_FADE_SPEED, 0.0f);
			if(alpha <= 0.0f) {
				_taken = false;
				die();
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// Battle window that introduces an enemy as it arrives, and shows the same card again when the
/// player asks for the current enemy's info: name, picture, what it does and what happens when the
/// player's cycles run out. The battle waits while it is up.
/// </summary>
public class EnemyApproachWindow : MonoBehaviour {

	public tk2dTextMesh nameText;
	public tk2dTextMesh behaviorText;
	public SpriteRenderer enemySprite;

	public AudioClip clickSound;

	public bool isUp = false;

	/// <summary>
	/// Set once the window has slid in, so the click that opened it does not close it too.
	/// </summary>
	protected bool _canClose = false;
	protected bool _infoOnly;
	protected MatchManager.GameState _lastState;

	/// <summary>
	/// A new enemy: when the window closes the battle runs again through approachWindowUnpause,
	/// which gives the enemy its sneak attack.
	/// </summary>
	public void activateWindow(string enemyName, MatchEnemy enemy, Sprite sprite) {
		_infoOnly = false;
		MatchManager.instance.currentState = MatchManager.GameState.TEXT_STATE;
		showEnemy(enemyName, enemy, sprite);
	}

	/// <summary>
	/// The current enemy, shown on request; closing returns the battle to the state it was in.
	/// </summary>
	public void activateInfoWindow(string enemyName) {
		_infoOnly = true;
		_lastState = MatchManager.instance.currentState;
		MatchManager.instance.currentState = MatchManager.GameState.TEXT_STATE;
		MatchEnemy enemy = MatchManager.instance.enemy;
		showEnemy(enemyName, enemy, enemy.startSprite);
	}

	/// <summary>
	/// The picture loses its invincible look together with the enemy.
	/// </summary>
	public void removeInvincibility() {
		enemySprite.material.SetFloat("_Invincible", 0);
	}

	protected void showEnemy(string enemyName, MatchEnemy enemy, Sprite sprite) {
		nameText.text = enemyName;
		nameText.Commit();
		behaviorText.text = string.Format("{0}\n\n{1}", enemy.behavior(), enemy.onCycleOverText());
		behaviorText.Commit();

		enemySprite.sprite = sprite;
		if(enemy.isInvincible) {
			enemySprite.material.SetFloat("_Invincible", 1);
		} else {
			enemySprite.material.SetFloat("_Invincible", 0);
		}

		isUp = true;
		_canClose = false;
		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f, "oncomplete", "finishOpening"));
	}

	public void finishOpening() {
		_canClose = true;
	}

	void Update() {
		if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
			return;
		}

		// Any mouse release closes the window once it is in place.
		if(isUp && _canClose && InputMan.mouseUp) {
			closeButtonPressed();
		}
	}

	public void closeButtonPressed() {
		if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
			return;
		}
		if(isUp && _canClose) {
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			isUp = false;
			_canClose = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -48, "time", 0.5f));

			if(_infoOnly) {
				MatchManager.instance.currentState = _lastState;
			} else {
				MatchManager.instance.approachWindowUnpause();
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// Window over a node that the player clicked to invade: shows the local network's size and
/// enemies and lets the player pick how much money to invest, from minInvestment up to what they
/// have. The player stays locked while it is open; invading starts the move onto the node with the
/// investment as the mission's budget.
/// </summary>
public class MissionPrepareWindow : MonoBehaviour {
	public SpriteRenderer firstEnemySprite;
	public SpriteRenderer secondEnemySprite;
	public tk2dTextMesh statusText;
	public tk2dTextMesh investmentText;
	/// <summary>
	/// The invade and investment buttons, hidden when the node can't be invaded.
	/// </summary>
	public GameObject invasionControls;

	public int minInvestment = 30;
	public int investmentStep = 5;

	public float minX;
	public float maxX = 12;
	public float maxY = 11;

	protected int _investment;
	protected bool _canMission;

	/// <summary>
	/// The window is set up and then shown, so the investment starts at the minimum just set.
	/// </summary>
	void OnEnable() {
		_investment = minInvestment;
	}

	public void setCanMission(bool canMission) {
		_canMission = canMission;
		invasionControls.SetActive(canMission);
	}

	/// <summary>
	/// As the banking window: X is clamped; a Y above maxY puts the window 23 units lower, below
	/// the node instead of above it.
	/// </summary>
	public void setPosition(float x, float y) {
		float newX = Mathf.Clamp(x, minX, maxX);
		float newY = y;

		if(newY > maxY) {
			newY -= 23;
		}

		transform.position = new Vector3(newX, newY, transform.position.z);
	}

	public void addInvestmentButtonPressed() {
		if(_investment + investmentStep <= GridManager.instance.money) {
			_investment += investmentStep;
			GridManager.instance.playClickSound();
		}
	}

	public void minusInvestmentButtonPressed() {
		if(_investment - investmentStep >= minInvestment) {
			_investment -= investmentStep;
			GridManager.instance.playClickSound();
		}
	}

	/// <summary>
	/// Needs the money for the investment; the player then moves onto the hovered node, where the
	/// mission starts, and pays the investment as the mission's budget.
	/// </summary>
	public void invadeButtonPressed() {
		if(!_canMission || GridManager.instance.money < _investment) {
			GridManager.instance.playNothingSound();
			return;
		}

		GridManager.instance.player.locked = false;
		NetworkPlayer.instance.startInvasion(_investment);
		gameObject.SetActive(false);
	}

	public void cancelButtonPressed() {
		GridManager.instance.playClickSound();
		GridManager.instance.player.locked = false;
		gameObject.SetActive(false);
	}

	void Update() {
		investmentText.text = GridManager.instance.moneyToStr(_investment);
		investmentText.Commit();
	}
}

/*
 * Lets the player pick an amount to invest, stepping by moneyIncreaseAmount between
 * neededMoneyToInvest and the dungeon's current money. Opening sets the amount to the minimum and
 * switches to TEXT_STATE. OK and Cancel each restore the saved state and run their own one-shot
 * callback after clearing the other. For example, with a minimum of 10, a step of 5 and money of
 * 22, plus goes 10, 15, 20 and then refuses 25, and minus refuses to go below 10.
 */
using UnityEngine;

public class InvestmentWindow : MonoBehaviour {
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh moneyText;
	
	public int moneyIncreaseAmount = 5;
	
	public int neededMoneyToInvest;
	protected int _moneyToInvest;
	/// <summary>
	/// The setter does not clamp, so the amount can be set outside the range that the plus and
	/// minus buttons keep.
	/// </summary>
	public int moneyToInvest {
		get {
			return _moneyToInvest;
		}
		set {
			_moneyToInvest = value;
		}
	}
	
	protected GridManager.GameState _lastGameState;
	
	public bool isUp = false;
	
	public delegate void BasicEvent();
	
	protected BasicEvent _investmentWindowOkayEvent;
	public BasicEvent investmentWindowOkayEvent {
		get {
			return _investmentWindowOkayEvent;
		}
		set {
			_investmentWindowOkayEvent = value;
		}
	}
	
	protected BasicEvent _investmentWindowCancelEvent;
	public BasicEvent investmentWindowCancelEvent {
		get {
			return _investmentWindowCancelEvent;
		}
		set {
			_investmentWindowCancelEvent = value;
		}
	}
	
	public void plusButtonPressed() {
		// Checks against money before adding, so the amount never exceeds what the player holds
		// through this button.
		if(_moneyToInvest + moneyIncreaseAmount <= DungeonGridManager.dungInstance.money) {
			_moneyToInvest += moneyIncreaseAmount;
			GridManager.instance.playClickSound();
		} else {
			GridManager.instance.playNothingSound();
		}
	}

	public void minusButtonPressed() {
		if(_moneyToInvest - moneyIncreaseAmount >= neededMoneyToInvest) {
			_moneyToInvest -= moneyIncreaseAmount;
			GridManager.instance.playClickSound();
		} else {
			GridManager.instance.playNothingSound();
		}
	}
	
	public void okayButtonPressed() {
		if(isUp) {
			// Guards against an amount below the minimum, which only the public setter can
			// produce.
			if(_moneyToInvest < neededMoneyToInvest) {
				GridManager.instance.playNothingSound();
				return;
			}
			
			GridManager.instance.playClickSound();
			isUp = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -48, "time", 0.5f));
			GridManager.instance.currentState = _lastGameState;
			
			// The cancel callback is cleared so it cannot fire on a later opening; the okay
			// callback is cleared after running so it fires once.
			_investmentWindowCancelEvent = null;
			
			if(_investmentWindowOkayEvent != null) {
				_investmentWindowOkayEvent ();
				
				_investmentWindowOkayEvent = null;
			}
		}
	}
	
	public void cancelButtonPressed() {
		if(isUp) {
			GridManager.instance.playClickSound();
			isUp = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -48, "time", 0.5f));
			GridManager.instance.currentState = _lastGameState;
			
			_investmentWindowOkayEvent = null;
			
			if(_investmentWindowCancelEvent != null) {
				_investmentWindowCancelEvent ();
				
				_investmentWindowCancelEvent = null;
			}
		}
	}
	
	void Update () {
		moneyText.text = string.Format("${0}", _moneyToInvest);
	}
	
	public void activateInvestmentWindow () {
		_moneyToInvest = neededMoneyToInvest;

		_lastGameState = GridManager.instance.currentState;
		GridManager.instance.currentState = GridManager.GameState.TEXT_STATE;
		
		isUp = true;
		
		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f));
	}
}

/*
 * Boss that talks on first contact; on a later chat it lets the player buy battle actions at $20
 * each in the investment window before the battle starts. Money spent is subtracted, totalled
 * across attempts for the chat text, and sets playerActions on the first enemy prefab. A peaceful
 * battle end opens the failed-battle chat, and chats after the first use the second-try file.
 */
using UnityEngine;

public class RatDungeonBoss : BasicNPC {

	protected bool _choosingInvestment = false;
	protected InvestmentWindow _investmentWindow;
	public GameObject moneyGainFlyTextPrefab;
	public AudioClip cashSound;
	public string onFailedBattleChat = "Levels/Ratnet/ratbossfailedbattle";
	public string secondTryChatFile = "Levels/Ratnet/ratbosssecondtry";

	protected bool _talkedToPlayerYet = false;
	protected bool _playerTriedOnceYet = false;
	protected int _moneyTaken = 0;

	public RatDungeonBoss() {}

	public override void initType () {
		_type = GridPiece.NPC_TYPE;
	}

	public override void onCollide (Player player) {
		// First contact only shows the intro; later contact goes to the base collision.
		if(!_talkedToPlayerYet) {
			player.stopFollowingPath();
			_talkedToPlayerYet = true;
			endTurn();
			DungeonEnemy.currentEnemySprite = _canonicalSprite;
			DungeonEnemy.currentEnemyName = _enemyName;
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(introTextFile, introTextTitle);
			_type |= NPC_TYPE;
		} else {
			base.onCollide(player);
		}
	}

	public override void onPeacefulBattleEnd () {
		DungeonEnemy.currentEnemySprite = _canonicalSprite;
		DungeonEnemy.currentEnemyName = _enemyName;
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(onFailedBattleChat, npcName.ToUpper() + ".CHAT");
	}

	public override void onChat () {
		// The flag is set after this check, so the first chat uses npcChatFilename and every later
		// one uses secondTryChatFile.
		if(_playerTriedOnceYet) {
			npcChatFilename = secondTryChatFile;
		}

		_playerTriedOnceYet = true;

		DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(openInvestmentWindow);
		base.onChat();
	}

	public void openInvestmentWindow() {
		_investmentWindow = (Tutorial.instance as RatTutorial).investmentWindow;
		_investmentWindow.investmentWindowOkayEvent = new InvestmentWindow.BasicEvent(finishInvestmentChoice);
		_investmentWindow.investmentWindowCancelEvent = new InvestmentWindow.BasicEvent(cancelInvestmentChoice);

		_choosingInvestment = true;

		// Both amounts are 20, matching the divisor used to count actions.
		_investmentWindow.moneyIncreaseAmount = 20;
		_investmentWindow.neededMoneyToInvest = 20;

		_investmentWindow.activateInvestmentWindow();
	}

	public override void Update () {
		base.Update();
		if(_choosingInvestment) {
			// This uses integer division, so 50 invested shows 2 Cycles.
			int numActions = _investmentWindow.moneyToInvest / 20;
			_investmentWindow.descriptionText.text = "Purchasing " + numActions + " Cycles for the battle";
		}
	}

	public void cancelInvestmentChoice() {
		_choosingInvestment = false;
	}

	public void finishInvestmentChoice() {
		_choosingInvestment = false;

		int moneyTaken = _investmentWindow.moneyToInvest;
		// The total builds up across attempts, so spending 40 and then 20 sets COST_VALUE to $60.
		_moneyTaken += moneyTaken;

		Player player = DungeonGridManager.dungInstance.player;

		GameObject flyObj = (GameObject)Instantiate(moneyGainFlyTextPrefab);
		FlyText flyOrder = flyObj.GetComponent<FlyText>();
		flyObj.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, flyObj.transform.position.z);
		flyOrder.target = GridManager.instance.moneyText.gameObject;
		flyOrder.setText("-$" + moneyTaken);

		GridManager.instance.money -= moneyTaken;

		GlobalAudio.instance.audio.PlayOneShot(cashSound);

		BasicScrollingText.COST_VALUE = ("$" + _moneyTaken);

		// This uses the same division as the label, so 60 invested gives the first enemy prefab 3
		// player actions.
		int numActions = _investmentWindow.moneyToInvest / 20;
		_battleSettings.enemyPrefabs[0].GetComponent<MatchEnemy>().playerActions = numActions;
		startBattle();
	}
}

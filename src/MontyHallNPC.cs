/*
 * Runs a three-door Monty Hall game on the grid. Start shuffles the door positions and, one frame
 * later, places the exit and two egg pieces on them. Touching the NPC starts the game. Stepping
 * onto a door locks input, and after a chat, an egg that is not under the player is revealed by a
 * node animation. Update watches that animation and then moves on to the switch offer. The confirm
 * window either paths the player to the remaining door or keeps the current one, and both branches
 * end with an automatic dig. _currentState links these callbacks, and each callback is registered
 * as chatWindowCloseEvent just before its chat opens.
 */
using UnityEngine;
using System.Collections;

public class MontyHallNPC : BasicNPC {
	/// <summary>
	/// The states mostly advance in declaration order. WaitingForFirstChoice falls back to
	/// WaitingForPlayer if the player leaves the NPC's tile without landing on a door.
	/// </summary>
	public enum MontyHallState {
		WaitingForPlayer=0,
		WaitingForFirstChoice,
		RevealingSwitchOption,
		OfferingSwitchChoice,
		PlayerMakingSwitchChoice,
		WaitingForPlayerToSwitch,
		PlayerDigging
	};

	protected MontyHallState _currentState = MontyHallState.WaitingForPlayer;
	/// <summary>
	/// This is static, so every instance shares it, and each Start resets it to false.
	/// </summary>
	public static bool givenIntro = false;

	/// <summary>
	/// After Start shuffles this array, index 0 is the exit's door and indexes 1 and 2 are the
	/// eggs' doors.
	/// </summary>
	public Vector2[] doorLocs = new Vector2[] {
		new Vector2(0,2),
		new Vector2(1,2),
		new Vector2(2,2)
	};
	public GridPiece egg1;
	public GridPiece egg2;
	public GridPiece exit;

	protected GridPiece _eggToReveal;
	protected DungeonComputerNode _eggNode;

	public string montyHallIntro = "Levels/Ratnet/montyhallintro";
	public string montyHallIntro2 = "Levels/Ratnet/montyhallintro2";
	public string introAgain = "Levels/Ratnet/montyhallintroagain";
	public string montyHallRevealEgg = "Levels/Ratnet/montyhallrevealegg";
	public string montyHallOfferSwitch = "Levels/Ratnet/montyhallofferswitch";
	public string montyHallOpenDoor = "Levels/Ratnet/montyhallopendoor";


	public MontyHallNPC() {}

	public override void initType () {
		_type = GridPiece.NPC_TYPE;
	}

	/// <summary>
	/// Only the first touch while waiting starts the game; later touches go to the base collision.
	/// </summary>
	public override void onCollide (Player player) {
		if(_currentState == MontyHallState.WaitingForPlayer) {
			player.stopFollowingPath();

			foreach(Vector2 doorLoc in doorLocs) {
				DungeonComputerNode doorNode = GridManager.instance.currentNode(doorLoc) as DungeonComputerNode;
				doorNode.updateDistText();
			}

			_currentState = MontyHallState.WaitingForFirstChoice;

			endTurn();
			DungeonEnemy.currentEnemySprite = _canonicalSprite;
			DungeonEnemy.currentEnemyName = npcName;

			string file = montyHallIntro;

			// The intro file is chosen in this order: a repeat visit gets introAgain; otherwise
			// montyHallIntro2 is used if RatTutorial.resetFee has risen above its start value;
			// otherwise montyHallIntro is used.
			if(givenIntro) {
				file = introAgain;
			} else if(RatTutorial.resetFee > RatTutorial.startResetFee) {
				file = montyHallIntro2;
			}

			givenIntro = true;
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(file, DungeonEnemy.currentEnemyName.ToUpper() + ".CHAT");

			// performTurn clears a bit of _type when the game falls back to WaitingForPlayer.
			_type |= NPC_TYPE;
		} else {
			base.onCollide(player);
		}
	}

	public override void onChat () {
		DungeonEnemy.currentEnemyName = npcName;
		DungeonEnemy.currentEnemySprite = _canonicalSprite;
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(montyHallIntro, DungeonEnemy.currentEnemyName.ToUpper() + ".CHAT");
	}

	public override void Start () {
		base.Start();

		givenIntro = false;
		GlobalFuncs.shuffle(doorLocs);
		StartCoroutine(doShuffleDoors());
	}

	/// <summary>
	/// Each piece gets its door's grid position as gridPos and nextPoint, and the world x and y
	/// from toActualCoord.
	/// </summary>
	protected IEnumerator doShuffleDoors () {
		yield return new WaitForEndOfFrame();
		Vector2 actualPos = GridManager.instance.toActualCoord(doorLocs[0]);
		exit.gridPos = doorLocs[0];
		exit.nextPoint = doorLocs[0];
		exit.x = actualPos.x;
		exit.y = actualPos.y;

		actualPos = GridManager.instance.toActualCoord(doorLocs[1]);
		egg1.gridPos = doorLocs[1];
		egg1.nextPoint = doorLocs[1];
		egg1.x = actualPos.x;
		egg1.y = actualPos.y;

		actualPos = GridManager.instance.toActualCoord(doorLocs[2]);
		egg2.gridPos = doorLocs[2];
		egg2.nextPoint = doorLocs[2];
		egg2.x = actualPos.x;
		egg2.y = actualPos.y;
	}

	public override void Update () {
		base.Update();

		// The chosen egg's alpha is set to 1 only once its node is playing NodeDug, and the switch
		// offer follows on the next performTurn.
		if(_currentState == MontyHallState.RevealingSwitchOption && _eggNode.isPlayingAnim("NodeDug")) {
			_eggToReveal.alpha = 1.0f;
			_currentState = MontyHallState.OfferingSwitchChoice;
		}
	}

	public override void performTurn () {
		// Nothing happens while the player is still on the NPC's tile. Once they move, landing on
		// any door opens the reveal chat, and any other tile resets the game.
		if(_currentState == MontyHallState.WaitingForFirstChoice) {
			Player thePlayer = GridManager.instance.player;
			if(thePlayer.gridPos != gridPos) {
				bool onDoor = false;
				foreach(Vector2 doorLoc in doorLocs) {
					if(thePlayer.gridPos == doorLoc) {
						onDoor = true;
						break;
					}
				}

				if(onDoor) {
					thePlayer.inputLocked = true;
					DungeonEnemy.currentEnemyName = npcName;
					DungeonEnemy.currentEnemySprite = _canonicalSprite;
					DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(revealAnEgg);
					DungeonGridManager.dungInstance.dungChatWindow.activateFile(montyHallRevealEgg, DungeonEnemy.currentEnemyName.ToUpper() +".CHAT");
				} else {
					_currentState = MontyHallState.WaitingForPlayer;
					_type &= ~8192u;
				}
			}
		}else if(_currentState == MontyHallState.OfferingSwitchChoice) {
			DungeonEnemy.currentEnemyName = npcName;
			DungeonEnemy.currentEnemySprite = _canonicalSprite;
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(revealConfirmWindow);
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(montyHallOfferSwitch, DungeonEnemy.currentEnemyName.ToUpper() +".CHAT");
			// Moving past OfferingSwitchChoice keeps the offer chat from opening again on later
			// turns.
			_currentState = MontyHallState.PlayerMakingSwitchChoice;
		}else if(_currentState == MontyHallState.WaitingForPlayerToSwitch) {
			Player thePlayer = GridManager.instance.player;
			// This waits until the switch path is done and the player has no pending step before
			// opening the open-door chat.
			if(!thePlayer.followingPath && thePlayer.nextPoint == thePlayer.gridPos) {
				DungeonEnemy.currentEnemyName = npcName;
				DungeonEnemy.currentEnemySprite = _canonicalSprite;
				DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(forcePlayerToDig);
				DungeonGridManager.dungInstance.dungChatWindow.activateFile(montyHallOpenDoor, DungeonEnemy.currentEnemyName.ToUpper() +".CHAT");
				_currentState = MontyHallState.PlayerDigging;
			}
		}

		base.performTurn();
	}

	public void revealAnEgg() {
		Player thePlayer = GridManager.instance.player;
		_currentState = MontyHallState.RevealingSwitchOption;
		// The egg is picked at random unless the player stands on an egg, in which case the other
		// egg is forced. For example, a player on egg1 always sees egg2 revealed, while a player
		// on the exit sees either egg.
		_eggToReveal = Random.value <= 0.5f ? egg1 : egg2;
		if(thePlayer.gridPos == egg1.gridPos) {
			_eggToReveal = egg2;
		} else if(thePlayer.gridPos == egg2.gridPos) {
			_eggToReveal = egg1;
		}

		_eggNode = GridManager.instance.currentNode(_eggToReveal.gridPos) as DungeonComputerNode;
		_eggNode.playAnim("NodeGlitchToDug");
	}

	public void revealConfirmWindow() {
		// targetObject and the method name send the Yes answer back to this NPC. Both answer
		// handlers turn useNoButtonFunction off again.
		DungeonGridManager.dungInstance.confirmWindow.useNoButtonFunction = true;
		DungeonGridManager.dungInstance.confirmWindow.targetObject = gameObject;
		DungeonGridManager.dungInstance.confirmWindow.activateWindow("Switch Computers?", "confirmWindowYesButtonPressed");
	}

	public void confirmWindowPause() {
		DungeonGridManager.dungInstance.confirmWindowPause();
	}

	public void confirmWindowUnpause() {
		DungeonGridManager.dungInstance.confirmWindowUnpause();
	}

	public void confirmWindowYesButtonPressed() {
		Player thePlayer = GridManager.instance.player;
		Vector2 newDoorPos = thePlayer.gridPos;

		// The target is the first door that is neither the player's nor the revealed egg's; with
		// three doors, one remains. If none matches, the player's own position is kept.
		foreach(Vector2 doorPos in doorLocs) {
			if(doorPos != thePlayer.gridPos && doorPos != _eggToReveal.gridPos) {
				newDoorPos = doorPos;
				break;
			}
		}

		thePlayer.pathToPoint(newDoorPos);
		_currentState = MontyHallState.WaitingForPlayerToSwitch;
		DungeonGridManager.dungInstance.confirmWindow.useNoButtonFunction = false;
	}

	public void confirmWindowNoButtonPressed() {
		DungeonEnemy.currentEnemyName = npcName;
		DungeonEnemy.currentEnemySprite = _canonicalSprite;
		DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(forcePlayerToDig);
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(montyHallOpenDoor, DungeonEnemy.currentEnemyName.ToUpper() + ".CHAT");
		_currentState = MontyHallState.PlayerDigging;
		DungeonGridManager.dungInstance.confirmWindow.useNoButtonFunction = false;
	}

	public void forcePlayerToDig() {
		StartCoroutine(waitForPlayerTurnAndDig());
	}

	/// <summary>
	/// This unlocks input, waits frame by frame until it is the player's turn, and then presses the
	/// dig program for them.
	/// </summary>
	protected IEnumerator waitForPlayerTurnAndDig() {
		Player player = GridManager.instance.player;
		player.inputLocked = false;
		while(!player.isOurTurn) {
			yield return 0;
		}
		DungeonGridManager.dungInstance.digProgram.programPressed();
	}
}

/*
 * Runs a scripted encounter whose route depends on the dungeon's following enemies, an owned
 * "pentagram" permanent item and the "glitchpicktutorial" sequence trigger. chewyIntro sets the
 * enemy sprite and name, opens one of four chat files, and registers the matching handler for when
 * the dungeon chat window closes. On two of the routes, _chewyTutorial turns on battle hints. The
 * end of that battle records the trigger, so a later visit that still has the item takes the bank
 * route.
 */
using UnityEngine;

public class ZenCatTutorial : ReactiveTutorial 
{
	public Sprite catSprite;
	public GameObject pickObjectPrefab;
	public GameObject buriedBankPrefab;

	/// <summary>
	/// True only on the two routes where the item tutorial battle is played out.
	/// </summary>
	protected bool _chewyTutorial;
	protected bool _battleIntro;

	/// <summary>
	/// Level load and game state both run the same intro.
	/// </summary>
	public override void onNewLevelLoad()
	{
		chewyIntro();
	}

	public override void onGameState()
	{
		chewyIntro();
	}

	public void chewyIntro()
	{
		// Static fields, so every dungeon enemy created afterwards sees this sprite and name.
		DungeonEnemy.currentEnemySprite = catSprite;
		DungeonEnemy.currentEnemyName = "@chewy";

		bool _zenigataAlive = true;
		// The flag starts true and is cleared only when a following DungeonEnemy's first name is
		// "@zngta", so with no such follower the first route is taken.
		foreach (GridPiece p in DungeonGridManager.dungInstance.followingEnemies)
		{
			if (p as DungeonEnemy != null)
			{
				DungeonEnemy d = p as DungeonEnemy;
				if (d.enemyNames.Length > 0 && d.enemyNames[0] == "@zngta")
				{
					_zenigataAlive = false;
					break;
				}
			}
		}
		bool _havePickaxe = PersistentHubManager.instance.isPermanentItemReceived("pentagram");

		// With no such follower, the first route runs and the encounter ends with all enemies
		// removed and the exit unlocked.
		if (_zenigataAlive)
		{
			DungeonGridManager.dungInstance.dungChatWindow.activateFile("zennet/chewyzendefeatedintro", "@CHEWY.CHAT");
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(chewyJustLeaves);
		}
		else if (_havePickaxe &&
		    PersistentHubManager.instance.hasSeenSequenceTrigger("glitchpicktutorial"))
		{
			DungeonGridManager.dungInstance.dungChatWindow.activateFile("zennet/chewyhaspickintro", "@CHEWY.INTRO");
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(chewyLeavesAndSpawnsBank);
		}
		else if (_havePickaxe &&
		 	!PersistentHubManager.instance.hasSeenSequenceTrigger("glitchpicktutorial"))
		{
			_chewyTutorial = true;

			DungeonGridManager.dungInstance.dungChatWindow.activateFile("zennet/chewyneedstutorial", "@CHEWY.CHAT");
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(chewyPutsPickInInventory);
		}
		else
		{
			_chewyTutorial = true;

			DungeonGridManager.dungInstance.dungChatWindow.activateFile("zennet/chewyzenintro", "@CHEWY.CHAT");
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(chewyGivesPick);
		}
	}

	public override void onEnemyApproachClose()
	{
		// Shown once, and only on tutorial routes. It also sets the text file shown when the
		// battling enemy dies.
		if (!_battleIntro &&
		    _chewyTutorial)
		{
			chat("zennet/chewypickintro", "@CHEWY.CHAT");
			(DungeonGridManager.dungInstance.enemyBattling as DungeonEnemy).onDeathTextFile = "zennet/zenchewydefeated";
			_battleIntro = true;
		}
	}

	public override void onEnemyAttack()
	{
		// No once-only flag, so the reminder repeats on every attack during the tutorial battle.
		if (_chewyTutorial)
		{
			chat("zennet/chewypickreminder", "@CHEWY.CHAT");
		}
	}

	public override void onBattleFinished()
	{
		if (_chewyTutorial)
		{
			// Resets the flag and records the trigger. The follower spawn flag is cleared and the
			// mission again allows following enemies.
			_chewyTutorial = false;

			PersistentHubManager.instance.seenSequenceTrigger("glitchpicktutorial");

			DungeonGridManager.dungInstance.haveSpawnedFollowingEnemies = false;
			(DungeonGridManager.dungInstance.mission as DungeonMission).followingEnemiesAllowed = true;
		}
	}

	public void chewyLeavesAndSpawnsBank()
	{
		(DungeonGridManager.dungInstance.mission as DungeonMission).followingEnemiesAllowed = true;

		// Removes every current enemy before the bank is placed.
		foreach (GridPiece p in GridManager.instance.enemies)
		{
			p.die();
		}

		// Choose a tile
		var possiblePoints = new System.Collections.Generic.List<Vector2>();
		// Collects every grid cell except the mission exit. For example, an 8 by 6 grid gives 47
		// candidates. Other occupants are not checked.
		for (int i = 0; i < DungeonGridManager.dungInstance.gridWidth; i++)
		{
			for (int j = 0; j < DungeonGridManager.dungInstance.gridHeight; j++)
			{
				var curPoint = new Vector2(i, j);
				if (curPoint != (GridManager.instance.mission as DungeonMission).ExitGridPos)
				{
					possiblePoints.Add(curPoint);
				}
			}
		}

		Vector2 gridPoint = GlobalFuncs.getRandom(possiblePoints);
		// Converts the chosen grid cell to world coordinates before placing the bank there.
		Vector2 actualPoint = GridManager.instance.toActualCoord(gridPoint);

		// build a random bank
		GameObject bankObj = Instantiate(buriedBankPrefab) as GameObject;
		bankObj.transform.parent = GridManager.instance.transform;
		bankObj.transform.localScale = Vector3.one;
		GridPiece bank = bankObj.GetComponent<GridPiece>();
		// The position is set before initType runs and before the piece is added to the current
		// grid.
		bank.x = actualPoint.x;
		bank.y = actualPoint.y;
		bank.initType();
		GridManager.instance.addToCurrentGrid(bank);
	}

	public void chewyJustLeaves()
	{
		foreach (GridPiece p in GridManager.instance.enemies)
		{
			p.die();
		}

		DungeonGridManager.dungInstance.unlockExit();
	}

	public void chewyGivesPick()
	{
		// Records the item as permanently received before the pickup window opens.
		string itemID = pickObjectPrefab.GetComponent<InventoryItem>().itemID;
		PersistentHubManager.instance.receivedPermanentItem(itemID);

		GameObject item = Instantiate(pickObjectPrefab) as GameObject;
		InventoryItem iItem = item.GetComponent<InventoryItem>();

		// When the inventory cannot take the item, it is forced in and the forced version of the
		// window shown. Either way, the game enters ITEM_STATE first.
		bool _replacing = !DungeonGridManager.dungInstance.inventoryWindow.canAddItem(iItem);

		DungeonGridManager.dungInstance.currentState = GridManager.GameState.ITEM_STATE;
		if (_replacing)
		{
			DungeonGridManager.dungInstance.inventoryWindow.forciblyAddItem(iItem);
			DungeonGridManager.dungInstance.itemGetWindow.activateForcedWindow(DungeonGridManager.dungInstance.gameObject, iItem, true);
		}
		else
		{
			DungeonGridManager.dungInstance.itemGetWindow.activateWindow(DungeonGridManager.dungInstance.gameObject, true, iItem, true);
		}
	}

	public void chewyPutsPickInInventory()
	{
		// Skips the move when the level inventory already holds the item.
		if (DungeonGridManager.dungInstance.inventoryWindow.hasPermanentItem("pentagram"))
		{
			return;
		}

		// assumes the pick is in the actual inventory
		InventoryItem _pickItem = null;
		// Takes the first matching item from the hub's item bank, and does nothing if none is
		// there.
		foreach (InventoryItem p in PersistentHubManager.instance.itemBank.allItems())
		{
			if (p.itemID == "pentagram")
			{
				_pickItem = p;
				break;
			}
		}
		if (_pickItem == null)
			return;

		// add pick to level inventory
		_pickItem.ourSlot.item = null;
		DungeonGridManager.dungInstance.inventoryWindow.forciblyAddItem(_pickItem);
	}
}

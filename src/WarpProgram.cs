/*
 * Warp program: works like StepProgram but targets the 3x3 block around the player instead of the
 * node's neighbour list, and refuses selection while player input is locked. Selecting it locks
 * the player, shows the cost and highlights the live dungeon nodes in that block. A mouse-up over
 * one of them moves the player there, charges the cost, hides the old node's distance text, and
 * sync-locks the player until Update has counted down warpTime. Deselection goes through
 * Program.selectedProgram, whose setter calls onCancel to unlock the player and restore the nodes.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarpProgram : Program
{
	protected float _warpCounter;

	protected List<DungeonComputerNode> _changedNodes = new List<DungeonComputerNode>();

	public GameObject warpButton;
	public GameObject warpCancelButton;

	public GameObject smallExplosionPrefab;

	public float warpTime = 0.5f;

	public WarpProgram()
		: base()
	{

	}

	public override void programPressed()
	{
		Player player = GridManager.instance.player;
		// Pressing while selected cancels without a money check.
		if (_selected)
		{
			if (GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady())
				return;

			GridManager.instance.playClickSound();
			Program.selectedProgram = null;
		}
		else
		{
			// Selecting also requires that player input is not locked.
			if (GridManager.instance.money < cost || player.inputLocked || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady())
				return;

			GridManager.instance.playClickSound();
			Program.selectedProgram = this;
		}
	}

	public override void onSelect()
	{
		base.onSelect();

		Player player = GridManager.instance.player;
		player.locked = true;

		GridManager.instance.moveMoneyText.text = string.Format("-{0}", GridManager.instance.moneyToStr(cost));
		GridManager.instance.moveMoneyText.Commit();

		warpButton.SetActive(false);
		warpCancelButton.SetActive(true);
		_changedNodes.Clear();
		// Example: a player at (2,2) checks x and y from 1 to 3, which is eight positions once the
		// centre is skipped; inGrid then drops positions off the grid.
		for (int x = (int)player.gridPos.x - 1; x <= (int)player.gridPos.x + 1; ++x)
		{
			for (int y = (int)player.gridPos.y - 1; y <= (int)player.gridPos.y + 1; ++y)
			{
				if (x == player.gridPos.x && y == player.gridPos.y)
					continue;

				Vector2 changedPoint = new Vector2(x, y);

				if (!GridManager.instance.inGrid(changedPoint))
					continue;

				DungeonComputerNode node = (GridManager.instance.currentNode(changedPoint) as DungeonComputerNode);
				// Only live DungeonComputerNodes become targets, so a null mouseNode never matches
				// the list.
				if (node == null || !node.alive)
					continue;

				_changedNodes.Add(node);

				node.changeSprite(node.greenSprite, node.brightWarpSprite);
				node.activateBorder();
			}
		}
	}

	public override void onCancel()
	{
		base.onCancel();

		Player player = GridManager.instance.player;
		player.locked = false;

		warpButton.SetActive(true);
		warpCancelButton.SetActive(false);
		// Restores idle and hover animations and removes the border on every highlighted node.
		foreach (DungeonComputerNode node in _changedNodes)
		{
			node.changeHighlightAnims("NodeIdle", "NodeHover");
			node.deactivateBorder();
		}
		_changedNodes.Clear();
	}

	public override void Update()
	{
		if (_warpCounter > 0f)
		{
			_warpCounter -= Time.deltaTime;
			// Fires once, when the counter crosses zero, and releases the sync lock set at the
			// warp.
			if (_warpCounter <= 0f)
			{
				Player player = GridManager.instance.player;
				player.syncLocked = false;
			}
		}
	}

	public override void performSync()
	{
		if (_selected)
		{
			Player player = GridManager.instance.player;
			ComputerNode currentNode = GridManager.instance.currentNode(player.gridPos);
			Vector2 mouseGridPos = GridManager.instance.mouseGridPos();
			if (GridManager.instance.inGrid(mouseGridPos) && currentNode != null)
			{
				// The error window test is skipped when none exist; a release over one does
				// nothing.
				bool touchingErrorWindow = (ErrorWindow.numErrorWindows > 0 && Physics2D.OverlapPoint(GridManager.instance.toWorldPos(mouseGridPos), LayerMask.GetMask("Error")));
				bool canLand = false;

				DungeonComputerNode mouseNode = (GridManager.instance.currentNode(mouseGridPos) as DungeonComputerNode);
				canLand = _changedNodes.Contains(mouseNode);
				if (canLand)
				{
					// Hovering a target marks it as ComputerNode.hoverNode; the move happens only
					// on mouse-up.
					ComputerNode.hoverNode = mouseNode;

					if (InputMan.mouseUp && !touchingErrorWindow)
					{
						for (int i = 0; i < 1; ++i)
							Instantiate(smallExplosionPrefab, player.transform.position - Vector3.up, Quaternion.identity);

						player.nextPoint = mouseGridPos;
						Vector2 newPos = GridManager.instance.toActualCoord(mouseGridPos);
						player.x = newPos.x;
						player.y = newPos.y;
						player.gridPos = player.nextPoint;

						// The second explosion sits 0.4 further back along z than the first one.
						for (int i = 0; i < 1; ++i)
							Instantiate(smallExplosionPrefab, player.transform.position - Vector3.up - (Vector3.forward * 0.4f), Quaternion.identity); //so there are two of these, because we're looking up, so they're in front

						// Clearing the selection calls onCancel first, which unlocks the player
						// before the cost is deducted and syncLocked is set.
						Program.selectedProgram = null;
						player.changeMoney(-cost);

						audio.Play();

						_warpCounter = warpTime;
						player.syncLocked = true;

						// currentNode was read before the move, so this hides the distance text of
						// the node just left.
						currentNode.deactivateDistText();
					}
				}
				else
				{
					ComputerNode.hoverNode = null;
				}
			}
			else
			{
				ComputerNode.hoverNode = null;
			}
		}
	}
}

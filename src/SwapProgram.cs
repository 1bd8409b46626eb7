/*
 * Swap program: replaces the player's current node with a node of the other kind, so a treasure
 * node becomes normal and any other type becomes treasure. The new node copies the old node's
 * position and all eight exits, keeps its siphoned state, and takes its place in the grid before
 * the old node is removed.
 */
using UnityEngine;

public class SwapProgram : Program
{
	public GameObject normalNodePrefab;
	public GameObject treasureNodePrefab;

	protected Player _player;

	public SwapProgram()
		: base()
	{

	}

	public override void Start()
	{
		base.Start();

		tk2dTextMesh tmesh = GetComponentInChildren<tk2dTextMesh>();
		// Replaces any label set by base.Start with "Swap:" and the formatted cost.
		tmesh.text = string.Format("Swap:\n{0}", GridManager.instance.moneyToStr(cost));
	}

	public override void programPressed()
	{
		_player = GridManager.instance.player;
		if (GridManager.instance.money < cost || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !_player.isOurTurn || !_player.isTurnReady())
			return;

		GridManager.instance.playClickSound();

		ComputerNode oldNode = GridManager.instance.currentNode(_player.gridPos);
		GameObject newPrefab = treasureNodePrefab;
		if (oldNode.nodeType == treasureNodePrefab.GetComponent<ComputerNode>().nodeType)
			newPrefab = normalNodePrefab;

		_player.changeMoney(-cost);

		GameObject newNodeGO = Instantiate(newPrefab) as GameObject;
		newNodeGO.transform.parent = GridManager.instance.transform;
		newNodeGO.transform.localScale = Vector3.one;

		ComputerNode newNode = newNodeGO.GetComponent<ComputerNode>();
		newNode.x = oldNode.x;
		newNode.y = oldNode.y;
		newNode.upExit = oldNode.upExit;
		newNode.upRightExit = oldNode.upRightExit;
		newNode.rightExit = oldNode.rightExit;
		newNode.downRightExit = oldNode.downRightExit;
		newNode.downExit = oldNode.downExit;
		newNode.downLeftExit = oldNode.downLeftExit;
		newNode.leftExit = oldNode.leftExit;
		newNode.upLeftExit = oldNode.upLeftExit;

		if (oldNode.siphoned)
			newNode.siphonNode();

		// The grid position is pointed at the new node before the old node is taken out of the
		// game.
		GridManager.instance.setNode(oldNode.gridPos, newNode);
		GridManager.instance.removeFromGame(oldNode);
	}
}

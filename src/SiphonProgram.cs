/*
 * Siphon program: labels itself with its formatted cost and, when the player can afford it on a
 * ready turn, pays to siphon the unsiphoned treasure node the player stands on.
 */
using UnityEngine;

public class SiphonProgram : Program
{
	public SiphonProgram()
		: base()
	{

	}

	public override void Start()
	{
		base.Start();

		tk2dTextMesh tmesh = GetComponentInChildren<tk2dTextMesh>();
		// Replaces any label set by base.Start with "Siphon:" and the cost formatted by
		// moneyToStr.
		tmesh.text = string.Format("Siphon:\n{0}", GridManager.instance.moneyToStr(cost));
	}

	public override void programPressed()
	{
		Player player = GridManager.instance.player;
		if (GridManager.instance.money < cost || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !player.isOurTurn || !player.isTurnReady())
			return;

		// Any node type other than TreasureComputerNode gives null here; nothing is taken then.
		TreasureComputerNode treasureNode = (GridManager.instance.currentNode(player.gridPos) as TreasureComputerNode);
		if (treasureNode == null || treasureNode.siphoned)
			return;

		// Money is taken only after both node checks have passed.
		player.changeMoney(-cost);

		GridManager.instance.playClickSound();

		Program.selectedProgram = null;
		treasureNode.siphonNode();
	}
}

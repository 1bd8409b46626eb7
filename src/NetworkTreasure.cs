/*
 * A treasure piece whose invested money grows every turn while its node is player-owned, with the
 * amount shown on that node's text.
 */
using UnityEngine;

/// <summary>
/// Network treasure.
/// </summary>
public class NetworkTreasure : GridPiece
{
	public Color treasureColor;
	/// <summary>
	/// The rate per treasure, multiplied by the node's numTreasure each turn.
	/// </summary>
	public float interestPerTreasure = 0.01f;
	protected float _moneyInvested;

	public float moneyInvested
	{
		get 
		{
			return _moneyInvested;
		}
		set 
		{
			_moneyInvested = value;
		}
	}

	public override void Start()
	{
		// Neutral, and treasure too for the treasure checks.
		_type = NEUTRAL_TYPE | TREASURE_TYPE;
		base.Start();
	}

	/// <summary>
	/// Performs the our turn.
	/// </summary>
	public override void performOurTurn()
	{
		NetworkNode node = GridManager.instance.currentNode(_gridPos) as NetworkNode;
		
		if (node.owner == NetworkNode.Ownership.Player)
		{
			// Growth compounds: with 4 treasure and the default 0.01, 100 becomes 104, then 108.16
			// the next turn.
			float interestPercent = (node.levelSettings.numTreasure*interestPerTreasure);
			_moneyInvested = (1+interestPercent)*_moneyInvested;
		}
		
		
		endTurn();
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	public override void Update()
	{
		base.Update();
		
		NetworkNode node = GridManager.instance.currentNode(_gridPos) as NetworkNode;
		
		if (node.owner == NetworkNode.Ownership.Player)
		{
			// Shown cut to whole units. The text is hidden whenever an enemy owns the node.
			node.distText.text = string.Format("${0}", (int)_moneyInvested);
			node.distText.color = treasureColor;
			node.distText.Commit();
			node.distText.gameObject.SetActive(true);
		}
		else
		{
			node.distText.gameObject.SetActive(false);
		}
	}
}

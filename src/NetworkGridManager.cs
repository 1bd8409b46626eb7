using UnityEngine;

/// <summary>
/// Grid manager used by the networked scene, with its own singleton next to GridManager.instance.
/// </summary>
public class NetworkGridManager : GridManager
{
	//create new Bank
	public MissionPrepareWindow prepareWindow;
	public BankingWindow bankingWindow;
	public GameObject bankButton;
	
	/// <summary>
	/// Sent by the bank button: the banking window opens on the bank at the player's node, placed
	/// over the node as the prepare window is, and the player is locked until its OK.
	/// </summary>
	public void bankButtonPressed()
	{
		foreach (GridPiece piece in currentGridInhabitants(player.gridPos))
		{
			if (piece is NetworkTreasure)
			{
				bankingWindow.bank = (NetworkTreasure)piece;
			}
		}
		Vector3 node = currentNode(player.gridPos).transform.position;
		bankingWindow.setPosition(node.x, node.y + 11.5f);
		player.locked = true;
		bankingWindow.gameObject.SetActive(true);
	}
	
	//Singleton
	protected static NetworkGridManager _netInstance = null;
	public static NetworkGridManager netInstance
	{
		
		get
		{
			return _netInstance;
		}
		
	}
	
	public override void Start()
	{
		// Set before base.Start so that anything base.Start reaches can already use netInstance.
		_netInstance = this;
		base.Start();
		// The map has no intro text whose closing would start it, so it runs at once.
		continueGame();
	}
	
	public override void quitButtonPressed()
	{
		playClickSound();
		// Resets the run's level and profit before going back to the hub, so the next run starts
		// at level 1.
		GridManager.levelNum =1;
		GridManager.totalProfit = 0;
		NetworkLoader.instance.quitGame();
	}
}

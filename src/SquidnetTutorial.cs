/// <summary>
/// While shouldShowIntro is set, opens introFile in the dungeon chat window titled "SELF.CHAT" both
/// when the game state starts and on every new level load.
/// </summary>
public class SquidnetTutorial : Tutorial
{
	public bool shouldShowIntro = true;
	public string introFile = "Levels/Squidnet/squid_network_intro";

	public override void onGameState()
	{
		if (shouldShowIntro)
		{
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(introFile, "SELF.CHAT");
			
		}
	}
	public override void onNewLevelLoad()
	{
		if (shouldShowIntro)
		{
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(introFile, "SELF.CHAT");
			
		}
	}
}

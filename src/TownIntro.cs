/// <summary>
/// On game state, opens the town intro in the text window once, marking it seen first so later
/// calls skip it.
/// </summary>
public class TownIntro : Tutorial
{
	public override void onGameState()
	{
		if (!PersistentHubManager.instance.haveSeenTutorial("town/townintro"))
		{
			PersistentHubManager.instance.tutotrialSeen("town/townintro");
			DungeonGridManager.dungInstance.dungTextWindow.activateFile("town/townintro", "FWD:FORUM");
		}
	}
}

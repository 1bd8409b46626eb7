/*
 * Opens the boss intro in the dungeon chat window on level load, and the after-battle file when a
 * battle finishes.
 */
using UnityEngine;

public class TutorialLevel4 : ReactiveTutorial 
{
	public override void onNewLevelLoad()
	{
		DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial4bossintro", "TUT.CHAT");
	}

	public override void onBattleFinished()
	{
		DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial4afterbattle", "TUT.CHAT");
	}
}

/*
 * Plays the second tutorial's intro on level load and a separate chat message for each of the
 * first three mines triggered.
 */
using UnityEngine;

public class TutorialLevel2 : Tutorial 
{
	protected int _minesTriggered;
	
	public override void onNewLevelLoad()
	{
		_lastMessage = "tutorial/tutorial2intro";
		DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial2intro", "TUT.CHAT");
	}

	public override void onMine()
	{
		// The counter is checked before it increments, so mines one to three map to mine1 to
		// mine3. From the fourth mine on, no message plays, but the count keeps rising.
		if (_minesTriggered == 0)
		{
			_lastMessage = "tutorial/tutorial2mine1";
			DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial2mine1", "TUT.CHAT");
		}
		if (_minesTriggered == 1)
		{
			_lastMessage = "tutorial/tutorial2mine2";
			DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial2mine2", "TUT.CHAT");
		}
		if (_minesTriggered == 2)
		{
			_lastMessage = "tutorial/tutorial2mine3";
			DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial2mine3", "TUT.CHAT");
		}
		_minesTriggered++;
	}
}

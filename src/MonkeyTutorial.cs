/*
 * Resets a static MimicMonkey flag on every level load so its value doesn't carry over from an
 * earlier level.
 */
using UnityEngine;

public class MonkeyTutorial : Tutorial
{
	public override void onNewLevelLoad() {
		MimicMonkey.shownFirstIntroAlready = false;
	}
}

using UnityEngine;

/// <summary>
/// An exit buried under another thing's look: its iconSprite is that thing's icon, so the
/// neighbouring nodes show it as such, and disguiseName names what it poses as for the journals
/// that hint at it.
/// </summary>
public class DisguisedExit : DungeonExit {
	public string disguiseName;
}

using UnityEngine;

/// <summary>
/// A program for the battle: the battle's counterpart of a Program on the grid. It registers with
/// the MatchManager instead of the GridManager and the program inventory, and the battle calls its
/// performSync after every settled move.
/// </summary>
public class MatchProgram : Program
{
	public override void Start()
	{
		// Same guard as Program.Start, so the battle never syncs the program twice.
		if (initialized)
			return;

		initialized = true;

		MatchManager.instance.addProgram(this);
	}
}

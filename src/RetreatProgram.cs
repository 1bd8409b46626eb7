/*
 * Sets the hub retreat unlock flag on start, then destroys itself.
 */
using UnityEngine;

public class RetreatProgram : Program
{
	public RetreatProgram()
		: base()
	{

	}

	void Start() {
		PersistentHubManager.instance.hasUnlockedRetreat = true;
		Destroy(gameObject);
	}
}

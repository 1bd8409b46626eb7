using UnityEngine;

/// <summary>
/// What the clip of a battle's explosion or flame does in Unity: when it has played its length, it
/// sets the piece's done, and the piece goes.
/// </summary>
public class ClipEnd : MonoBehaviour
{
	public float length = 0.25f;

	protected float _played;

	void Update()
	{
		_played += Time.deltaTime;
		if (_played < length)
			return;
		MatchExplosion explosion = GetComponent<MatchExplosion>();
		if (explosion != null)
			explosion.done = true;
		MatchFlame flame = GetComponent<MatchFlame>();
		if (flame != null)
			flame.done = true;
	}
}

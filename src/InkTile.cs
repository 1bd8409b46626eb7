using UnityEngine;

/// <summary>
/// Sits on the tile that SquidBoss inks over a board cell, and keeps the type of the tile the ink
/// replaced.
/// </summary>
public class InkTile : MonoBehaviour
{
	public MatchTile.MatchType tileWeReplacedType;
}

/*
 * Tile type with no members of its own, so it behaves exactly as MatchTile does.
 */
using UnityEngine;

public class MatchCauldronTile : MatchTile {
}

/*
 * A tile that, when clicked while the board is neither locked nor moving tiles, spawns its effect
 * prefab at its own position, plays the heal sound, starts the enemy turn and removes itself.
 */
using UnityEngine;

public class MatchIceTile : MatchTile {

    public GameObject explosionPrefab;
    public AudioClip healClip;

    public override void tileClicked()
    {
        if (MatchManager.instance.locked ||
            MatchManager.instance.movingTiles)
        {
            return;
        }

        GameObject ice = Instantiate(explosionPrefab) as GameObject;
        ice.transform.parent = MatchManager.instance.transform;
        ice.transform.localScale = Vector3.one;
        ice.transform.localPosition = new Vector3(x, y, ice.transform.localPosition.z);
        GlobalAudio.instance.audio.PlayOneShot(healClip);
        MatchManager.instance.startEnemyTurn();        
        die();
    }
}

/*
 * Buried treasure for the scan puzzle. When dug up it shows a zap effect, plays a cash sound, pops
 * a "Correct!" fly text at its own position, notifies its ScanPuzzleNPC and then starts its own
 * death.
 */
using UnityEngine;

public class ScanPuzzleTreasure : BuriedPiece {
    public GameObject flyTextPrefab;
    public GameObject zapPrefab;
    public AudioClip cashSound;
    /// <summary>
    /// Set by ScanPuzzleNPC when it spawns this treasure; finishDig uses it without a null check.
    /// </summary>
    public ScanPuzzleNPC myNPC;

    public override void finishDig()
    {
        Instantiate(zapPrefab, _spriteRender.transform.position, Quaternion.identity);
        GlobalAudio.instance.audio.PlayOneShot(cashSound);

        GameObject flyTextObj = Instantiate(flyTextPrefab) as GameObject;
        FlyText flyText = flyTextObj.GetComponent<FlyText>();
        flyTextObj.transform.position = new Vector3(transform.position.x, transform.position.y,
            flyTextObj.transform.position.z);
        flyText.setText("Correct!");

        // The NPC is notified before startDeath.
        myNPC.specialTreasureDugUp();

        startDeath();
    }
}

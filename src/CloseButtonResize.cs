/*
 * On non-mobile platforms, sets this object's 2D box collider to a fixed size and offset at start.
 */
using UnityEngine;

public class CloseButtonResize : MonoBehaviour {
    void Start () {
        if(!Application.isMobilePlatform)
        {
            this.GetComponent<BoxCollider2D>().center = new Vector2(0.09375f, 0.03175f);
            this.GetComponent<BoxCollider2D>().size = new Vector2(1.375f, 1.375f);
        }
    }
}

/*
 * Component whose finishDeform destroys its own game object.
 */
using UnityEngine;

public class EnemyIce : MonoBehaviour {
	public void finishDeform () {
		Destroy (gameObject);
	}
}

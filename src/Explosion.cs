/*
 * Destroys its own game object on the first Update after done is set.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
	
	public bool done;
	
	void Start() {
		
	}
	
	void Update() {
		if(done) {
			Destroy(gameObject);
		}
	}
}

/*
 * Scrolls an object's local position along a fixed direction and wraps it to the opposite edge of
 * a rectangle when it leaves. Start normalizes the direction. Unless the choice is Custom, it also
 * replaces customSpeed with a preset rate and pins local z to a preset depth. Update then moves
 * and wraps the object every frame.
 */
using UnityEngine;





public class GeneralWrapMove : MonoBehaviour {

	public enum Speed
	{
		Fast,
		Default,
		Slow,
		VerySlow,
		Custom
	}
	
	public enum SortingLayer
	{
		BackgroundA,
		BackgroundB,
		BackgroundC,
		Midground,
		Foreground,
		Custom
	}

	public Vector2 direction = new Vector2(1f,0f);
	public float customSpeed = 10f;

	public float minX = -40f;
	public float maxX = 40f;
	public float minY = -40.75f;
	public float maxY = 40.75f;

	public Speed currentSpeed = Speed.Custom;
	public SortingLayer currentLayer = SortingLayer.Custom;

	// Use this for initialization
	void Start () {
		// Normalizing makes customSpeed the true speed in units per second, whatever length
		// direction has; a zero vector stays zero, so the object does not move.
		direction.Normalize();
		
		if (currentSpeed != Speed.Custom) {
			if (currentSpeed == Speed.Fast) {
				customSpeed = 6;
			} else if (currentSpeed == Speed.Default) {
				customSpeed = 3;
			} else if (currentSpeed == Speed.Slow) {
				customSpeed = 2;
			} else if (currentSpeed == Speed.VerySlow) {
				customSpeed = 1;
			}
		}


		if (currentLayer != SortingLayer.Custom) {
			float zLayer = transform.localPosition.z;
			if (currentLayer == SortingLayer.BackgroundA) {
				zLayer = 5f;
			} else if (currentLayer == SortingLayer.BackgroundB) {
				zLayer = 4f;
			} else if (currentLayer == SortingLayer.BackgroundC) {
				zLayer = 3f;
			} else if (currentLayer == SortingLayer.Midground) {
				zLayer = 2f;
			} else if (currentLayer == SortingLayer.Foreground) {
				zLayer = 1f;
			}
			
			transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y, zLayer);
		}
	}
	
	// Update is called once per frame
	void Update () {
		transform.localPosition += (Vector3)direction*customSpeed*Time.deltaTime;

		// Wrapping carries the overshoot across: with minX -40, maxX 40 and x at 40.5, x becomes
		// -39.5, so the motion stays continuous.
		if (transform.localPosition.x > maxX) {
			float dif = transform.localPosition.x - maxX;
			float newX = minX + dif;

			transform.localPosition = new Vector3(newX,transform.localPosition.y,transform.localPosition.z);
		} else if (transform.localPosition.x < minX) {
			float dif = minX - transform.localPosition.x;
			float newX = maxX - dif;
			
			transform.localPosition = new Vector3(newX,transform.localPosition.y,transform.localPosition.z);
		}

		// Each axis wraps on its own, so a diagonal direction can wrap both x and y in the same
		// frame.
		if (transform.localPosition.y > maxY) {
			float dif = transform.localPosition.y - maxY;
			float newY = minY + dif;
			
			transform.localPosition = new Vector3(transform.localPosition.x,newY,transform.localPosition.z);
		} else if (transform.localPosition.y < minY) {
			float dif = minY - transform.localPosition.y;
			float newY = maxY - dif;
			
			transform.localPosition = new Vector3(transform.localPosition.x,newY,transform.localPosition.z);
		}
	}
}

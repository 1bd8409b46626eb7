/*
 * Moves an object along one axis at a preset speed and wraps it across symmetric bounds, or bobs
 * it up and down. Start turns the Speed choice into one rate shared by both axes. Each Update maps
 * the layer to a z depth and then calls one move method chosen by direction. The four
 * straight-line methods write that depth into local z.
 */
using UnityEngine;

public class MoveStrip : MonoBehaviour {

	public enum Direction
	{
		Left,
		Right,
		Up,
		Down,
		Hover
	}

	public enum Speed
	{
		Fast,
		Default,
		Slow,
		VerySlow
	}
	
	public enum SortingLayer
	{
		BackgroundA,
		BackgroundB,
		BackgroundC,
		Midground,
		Foreground
	}
	public Speed currentSpeed;
	public Direction currentDirection;
	public SortingLayer currentLayer;

	private float zLayer;
	private float ySpeed;
	/// <summary>
	/// Overwritten in Start for every Speed value; moveSpeed only scales the hover motion.
	/// </summary>
	private float xSpeed = 10;

	public float moveSpeed = 10f;
	public float timeOffset = 0.5f;


	public float xBound = 60.625f;
	public float yBound = 54;

	// Use this for initialization
	void Start () {

		if (currentSpeed == Speed.Fast) {
			xSpeed = 6;
			ySpeed = xSpeed;
		} else if (currentSpeed == Speed.Default) {
			xSpeed = 3;
			ySpeed = xSpeed;
		} else if (currentSpeed == Speed.Slow) {
			xSpeed = 2;
			ySpeed = xSpeed;
		} else if (currentSpeed == Speed.VerySlow) {
			xSpeed = 1;
			ySpeed = xSpeed;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The depth is recomputed every frame, so a change to currentLayer at runtime takes effect
		// at once.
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

		if (currentDirection == Direction.Left) {
			MoveLeft();
		} else if (currentDirection == Direction.Right) {
			MoveRight();
		} else if (currentDirection == Direction.Up) {
			MoveUp();
		} else if (currentDirection == Direction.Down) {
			MoveDown();
		} else if (currentDirection == Direction.Hover) {
			HoverMovement();
		}
	}

	public void MoveLeft() {
		// The object steps only while it is inside the bound; once it passes -xBound, the next
		// frame jumps it by the overshoot, e.g. x of -61 becomes 60.25 with xBound 60.625.
		if (transform.localPosition.x < -xBound) {
			float dif = -xBound - transform.localPosition.x;
			transform.localPosition = new Vector3(xBound - dif,transform.localPosition.y,zLayer);
		} else {
				transform.localPosition = new Vector3(transform.localPosition.x-xSpeed*Time.deltaTime,transform.localPosition.y,zLayer);
		}
	}

	public void MoveRight() {
		if (transform.localPosition.x > xBound) {
			float dif = transform.localPosition.x - xBound;
			transform.localPosition = new Vector3(-xBound + dif,transform.localPosition.y,zLayer);
		} else {
			transform.localPosition = new Vector3(transform.localPosition.x+xSpeed*Time.deltaTime,transform.localPosition.y,zLayer);
		}
	}

	public void MoveUp() {
		if (transform.localPosition.y > yBound) {
			float dif = transform.localPosition.y - yBound;
			transform.localPosition = new Vector3(transform.localPosition.x,-yBound+dif,zLayer);
		} else {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y+ySpeed*Time.deltaTime,zLayer);
		}
	}

	public void MoveDown() {
		if (transform.localPosition.y < -yBound) {
			float dif = -yBound - transform.localPosition.y;
			transform.localPosition = new Vector3(transform.localPosition.x,yBound - dif,zLayer);
		} else {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y-ySpeed*Time.deltaTime,zLayer);
		}
	}

	/// <summary>
	/// Adds a sine-shaped vertical velocity, so the object oscillates around its starting height,
	/// peaking at 0.75 units per second with the defaults. timeOffset shifts the phase. This moves
	/// the world position and leaves z unchanged.
	/// </summary>
	public void HoverMovement() {
		transform.position += new Vector3(0f,Mathf.Sin (Time.time*5+timeOffset)*0.075f,0f)*Time.deltaTime*moveSpeed;
	}
}

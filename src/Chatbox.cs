using UnityEngine;

/// <summary>
/// One of the two post boxes of a chat window: shows a post, types its text out and slides to a
/// height over frames. The window clips everything in the box to its own rectangle.
/// </summary>
public class Chatbox : MonoBehaviour {

	public tk2dTextMesh userNameText;
	public tk2dTextMesh postsText;
	public tk2dTextMesh sinceText;
	public SpriteRenderer userSprite;
	public BasicScrollingText bodyText;

	/// <summary>
	/// Units per second, so a box rising from -8 to -0.6875 takes about a quarter second.
	/// </summary>
	public float moveSpeed = 30f;

	protected float _targetY;

	protected bool _moving = false;
	public bool moving {
		get { return _moving; }
	}

	/// <summary>
	/// The post text goes through the body's scroll, which fills in the values and colours.
	/// </summary>
	public void applyPost(ChatPost post) {
		userNameText.text = post.userName;
		userNameText.Commit();
		postsText.text = post.posts;
		postsText.Commit();
		sinceText.text = post.userSince;
		sinceText.Commit();
		userSprite.sprite = post.sprite;

		bodyText.startScroll(post.bodyText);
	}

	public void moveTo(float y) {
		_targetY = y;
		_moving = true;
	}

	public void finishMoveNow() {
		transform.localPosition = new Vector3(transform.localPosition.x, _targetY, transform.localPosition.z);
		_moving = false;
	}

	/// <summary>
	/// Leaves the box where it is.
	/// </summary>
	public void stopMoving() {
		_moving = false;
	}

	/// <summary>
	/// bounds is the window rectangle in world space (x, y, width, height) for the clipping shader.
	/// </summary>
	public void updateRenderBounds(Vector4 bounds) {
		foreach(Renderer childRenderer in GetComponentsInChildren<Renderer>()) {
			childRenderer.material.SetVector("_Bounds", bounds);
		}
	}

	void Update() {
		if(_moving) {
			Vector3 target = new Vector3(transform.localPosition.x, _targetY, transform.localPosition.z);
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, moveSpeed * Time.deltaTime);
			if(transform.localPosition.y == _targetY) {
				_moving = false;
			}
		}
	}
}

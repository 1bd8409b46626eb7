/*
 * Loads a chat log from an XML text resource into a list of ChatPost objects, then shows the posts
 * one at a time with two chatboxes that take turns. The box being shown sits at the post position
 * and the other waits below. On each click the waiting box takes the next post and slides up,
 * while the shown box slides off the top. While open, the game state is TEXT_STATE, and the
 * previous state is restored on close. The close button enables only once every post has been
 * shown and both boxes have stopped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.Xml;

public class DungeonChatWindow : MonoBehaviour {
	// the names of the sprites available to chat
	//  index must match that of sprites
	public string[] spriteNames;
	/// <summary>
	/// Parallel to spriteNames: the sprite at each index belongs to the name at the same index.
	/// Start only logs an error when the two lengths differ.
	/// </summary>
	public Sprite[] sprites;

	/// <summary>
	/// Index of the next post to show, not the one on screen. Once it reaches _posts.Count, every
	/// post has appeared.
	/// </summary>
	protected int _currentPostIndex;

	protected List<ChatPost> _posts = new List<ChatPost>();
	
	public SpriteRenderer closeButtonSprite;
	public SelranexButton closeButton;
	public Sprite inactiveSprite;
	public Sprite normalSprite;

	public tk2dTextMesh titleText;

	public Chatbox chatbox1;
	public Chatbox chatbox2;

	/// <summary>
	/// postBox holds the visible post. offBox is the one parked below or sliding away, and Update
	/// swaps the two on every advance.
	/// </summary>
	protected Chatbox postBox;
	protected Chatbox offBox;

	public bool isUp = false;

	/// <summary>
	/// Local y positions for a chatbox: offBottom is where it waits, post is its on-screen spot,
	/// and offTop is where a finished post slides to.
	/// </summary>
	public float offBottom = -8f;
	public float post = -0.6875f;
	public float offTop = 6.625f;
	
	public Vector2 windowRectLowerLeft = new Vector2(-19, -11.25f);
	public Vector2 windowRectSize = new Vector2(38, 22.5f);

	public AudioClip clickSound;

	protected GridManager.GameState _lastGameState;

	void Start() {
		if(spriteNames.Length != sprites.Length) {
			Debug.LogError("Chat window sprites list does not correspond to sprite names list.");
		}
	}

	public void activateFile(string filename, string title) {
		_posts.Clear();

		TextAsset ta = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(ta.text);
		
		// These values carry over between post elements. A post lacking a name, posts, since or
		// sprite attribute reuses the previous post's value, and the first post falls back to
		// these defaults.
		string currentName = string.Empty;
		string currentPosts = "x";
		string currentSince = "xxxx";
		string currentSpriteName;
		Sprite currentSprite = null;

		foreach(XmlElement child in doc.GetElementsByTagName("post")) {
			// try to get username if it exists
			if(child.HasAttribute("name")){
				currentName = child.GetAttribute("name");
				if(currentName == "[enemy]") {
					currentName = DungeonEnemy.currentEnemyName;
				}
			}

			if(child.HasAttribute("posts")){
				currentPosts = child.GetAttribute("posts");
			}
			
			if(child.HasAttribute("since")){
				currentSince = child.GetAttribute("since");
			}
			
			if(child.HasAttribute("sprite")){
				currentSpriteName = child.GetAttribute("sprite");
				if(currentSpriteName == "[enemy]") {
					currentSprite = DungeonEnemy.currentEnemySprite;
				} else {
					currentSprite = SpriteLookup.getSprite(currentSpriteName);
				}
			}
			
			// get the inner post text
			string postText = child.FirstChild.InnerText.Trim();

			ChatPost postObj = new ChatPost();
			postObj.userName = currentName;
			postObj.bodyText = postText;
			postObj.posts = currentPosts;
			postObj.userSince = currentSince;
			postObj.sprite = currentSprite;
			
			_posts.Add(postObj);
		}

		if(_posts.Count == 0) {
			Debug.LogError("Chatlog had zero post elements.");
		}

		_currentPostIndex = 0;
		closeButton.enabled = false;
		_lastGameState = GridManager.instance.currentState;
		
		GridManager.instance.currentState = GridManager.GameState.TEXT_STATE;
		
		isUp = true;

		if(title == "[enemy]") {
			title = string.Format("{0}.CHAT", DungeonEnemy.currentEnemyName.ToUpper ());
		}

		titleText.text = title;
		titleText.Commit();

		iTween.MoveTo(gameObject, iTween.Hash("y", -8, "time", 0.5f));

		chatbox1.stopMoving();
		// Each open starts from a fixed layout: chatbox1 is snapped to the visible spot and
		// chatbox2 is parked below, after any movement they had is stopped.
		chatbox1.transform.localPosition = new Vector3(chatbox1.transform.localPosition.x, post, chatbox1.transform.localPosition.z);

		chatbox2.stopMoving();
		chatbox2.transform.localPosition = new Vector3(chatbox2.transform.localPosition.x, offBottom, chatbox2.transform.localPosition.z);

		postBox = chatbox1;
		offBox = chatbox2;

		// The post-increment shows post 0 and leaves the index at 1. With three posts, two clicks
		// bring it to 3, after which the close button can enable.
		postBox.applyPost(_posts[_currentPostIndex++]);
		postBox.moveTo(post);
	}

	private void Update () {
		// check for closing
		if(closeButton.enabled && InputMan.mouseUp) {
			closeButtonPressed();
		}

		// update renderer bounds masks
		Vector2 lowerLeft = (Vector2)transform.position + windowRectLowerLeft;
		Vector4 bounds = new Vector4(lowerLeft.x, lowerLeft.y, windowRectSize.x, windowRectSize.y);
		chatbox1.updateRenderBounds (bounds);
		chatbox2.updateRenderBounds (bounds);

		// check for locked game
		if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
			return;
		}
		// Computed once and reused below, so a click that starts an advance this frame does not
		// also hit the force-finish block in the same frame.
		bool notMoving = !chatbox1.moving && !chatbox2.moving;

		// update close button based on the number of posts left to be fanned out
		if(isUp && notMoving && _currentPostIndex >= _posts.Count) {
			closeButton.enabled = true;
			if(closeButtonSprite.sprite == inactiveSprite) {
				closeButtonSprite.sprite = normalSprite;
			}
		} else {
			closeButton.enabled = false;
			closeButtonSprite.sprite = inactiveSprite;
		}
		// check for input to advance to the next post
		if(isUp && notMoving && InputMan.mouseUp && _currentPostIndex < _posts.Count) {
			// expired active box moves out
			// apply the new post and bring it up
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			// The parked box takes the new post and is reset to offBottom before sliding to post.
			// The old postBox slides to offTop, and the swap afterwards makes it the next parked
			// box.
			offBox.applyPost(_posts[_currentPostIndex++]);
			
			Chatbox otherBox;
			if(postBox == null) {
				otherBox = chatbox2;
			} else{
				otherBox = postBox;
				postBox.moveTo(offTop);
			}
			
			offBox.transform.localPosition = new Vector3(offBox.transform.localPosition.x, offBottom, offBox.transform.localPosition.z);
			offBox.moveTo(post);
			
			postBox = offBox;
			offBox = otherBox;
		}
		
		// check for force move completion
		if(isUp && !notMoving && InputMan.mouseUp) {
			if(chatbox1.moving) {
				chatbox1.finishMoveNow();
			}
			if(chatbox2.moving) {
				chatbox2.finishMoveNow();
			}
		}
	}

	public void closeButtonPressed() {
		if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
			return;
		}
		if(isUp) {
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			isUp = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -48, "time", 0.5f));
			GridManager.instance.currentState = _lastGameState;
			DungeonGridManager.dungInstance.onChatWindowClose();
		}
	}

	protected Sprite getSprite(string spriteName) {
		int index = Array.IndexOf(spriteNames, spriteName);
		if(index == -1) {
			Debug.LogError("Unknown sprite requested by chat log: " + spriteName);
		}
		return sprites[index];
	}
}

using UnityEngine;

/// <summary>
/// One post of a chat log as the chat windows read it: who wrote it, their forum details, their
/// picture and the post's text.
/// </summary>
public class ChatPost {
	public string userName;
	public string posts;
	public string userSince;
	public Sprite sprite;
	public string bodyText;
}

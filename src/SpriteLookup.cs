using UnityEngine;

/// <summary>
/// Finds the sprite a chat post names (its "sprite" attribute): the sprite asset of that name in
/// the Resources folder chatSpritesPath.
/// </summary>
public class SpriteLookup {
	
	protected const string chatSpritesPath = "ChatSprites/";
	
	/// <summary>
	/// Null when no sprite has that name, so the post shows no picture.
	/// </summary>
	public static Sprite getSprite(string spriteName) {
		return Resources.Load(chatSpritesPath + spriteName, typeof(Sprite)) as Sprite;
	}
}

// Stand-in for 2D Toolkit's sprites: a sprite id into one sprite collection whose names are
// registered as they are asked for (the art itself is a blank placeholder); nothing is drawn.
using UnityEngine;
using System.Collections.Generic;

public class tk2dBaseSprite : MonoBehaviour
{
	static List<string> _collection = new List<string>();

	[SerializeField]
	int _spriteId;

	void Awake()
	{
		if (GetComponent<Renderer>() == null)
			gameObject.AddComponent<Renderer>();
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; }
	}

	public int GetSpriteIdByName(string name)
	{
		int id = _collection.IndexOf(name);
		if (id < 0)
		{
			_collection.Add(name);
			id = _collection.Count - 1;
		}
		return id;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

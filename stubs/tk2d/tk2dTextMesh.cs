// Stand-in for 2D Toolkit's text mesh: keeps its text and colour and what Commit() last committed;
// nothing is drawn. Sizes are estimated from the string with a fixed glyph size.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	/// <summary>
	/// Width of one character and height of one line, in local units, for the estimated bounds.
	/// </summary>
	public const float GLYPH_WIDTH = 0.5f;
	public const float LINE_HEIGHT = 0.75f;

	[SerializeField]
	string _text = "";
	[SerializeField]
	Color _color = Color.white;
	[SerializeField]
	string _committedText = "";

	void Awake()
	{
		// A text mesh draws through a renderer, which the game's windows reach with .renderer.
		if (GetComponent<Renderer>() == null)
			gameObject.AddComponent<Renderer>();
	}

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	/// <summary>
	/// What the mesh shows: the text as it was at the last Commit().
	/// </summary>
	public string committedText
	{
		get { return _committedText; }
	}

	public void Commit()
	{
		_committedText = _text;
	}

	/// <summary>
	/// The string as the mesh would lay it out: line endings made plain.
	/// </summary>
	public string FormatText(string unformattedString)
	{
		return (unformattedString ?? "").Replace("\r\n", "\n");
	}

	/// <summary>
	/// Bounds of the string laid out from the mesh's top left corner: the longest line by the
	/// number of lines, with inline colour codes (^C and eight hex digits) taking no room.
	/// </summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = FormatText(str).Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			int length = visibleLength(line);
			if (length > longest)
				longest = length;
		}
		float width = longest * GLYPH_WIDTH;
		float height = lines.Length * LINE_HEIGHT;
		return new Bounds(new Vector3(width * 0.5f, -height * 0.5f, 0f), new Vector3(width, height, 0f));
	}

	static int visibleLength(string line)
	{
		int length = 0;
		for (int i = 0; i < line.Length; i++)
		{
			if (line[i] == '^' && i + 1 < line.Length && (line[i + 1] == 'C' || line[i + 1] == 'c'))
			{
				i += line[i + 1] == 'C' ? 9 : 5;
				continue;
			}
			length++;
		}
		return length;
	}
}

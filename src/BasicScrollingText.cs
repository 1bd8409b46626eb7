using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ScrollingText that pages a long text into the height of its text mesh. Each page types out one
/// character at a time; a full page that is not the last one is paused until a click starts the
/// next, and the last page shown in full is done. The windows show the prompts for both.
/// </summary>
public class BasicScrollingText : ScrollingText {

	/// <summary>
	/// Values that NPCs, journals and bet enemies set before their file is shown; the text names
	/// them by these words and gets the value in their place.
	/// </summary>
	public static string CUSTOM_VAL_0 = string.Empty;
	public static string COST_VALUE = string.Empty;

	/// <summary>
	/// Tallest a page may be, in the text mesh's local units.
	/// </summary>
	public float pageHeight = 15f;

	/// <summary>
	/// The colour [highlight] switches to; the same pink ItemGetWindow highlights with.
	/// </summary>
	public Color highlightColor = new Color32(255,79,141,255);

	protected List<string> _pages = new List<string>();
	protected int _pageIndex;
	protected float _textHeight;
	protected bool _ignoreClick;

	/// <summary>
	/// Height of the page being shown, in the text mesh's local units.
	/// </summary>
	public float textHeight {
		get { return _textHeight; }
	}

	/// <summary>
	/// The page is shown in full and another page follows.
	/// </summary>
	public bool paused {
		get { return _pages.Count > 0 && _pageIndex < _pages.Count - 1 && base.done(); }
	}

	/// <summary>
	/// The last page is shown in full; false until a text has been given.
	/// </summary>
	public new bool done {
		get { return _pages.Count > 0 && _pageIndex >= _pages.Count - 1 && base.done(); }
	}

	/// <summary>
	/// Fills in the values, turns [highlight] and [resetc] into tk2d colour codes, wraps the text as
	/// the mesh would and splits it into pages of whole lines no taller than pageHeight. A page
	/// starts in the colour the page before it ended in.
	/// </summary>
	public new void startScroll(string text) {
		// Fetched here rather than in Start, so a text can be given before Start has run, as a
		// grid does with its intro from its own Start.
		_text = GetComponent<tk2dTextMesh>();

		text = text.Replace("CUSTOM_VAL_0", CUSTOM_VAL_0).Replace("COST_VALUE", COST_VALUE);
		// [resetc] goes back to white, as the ^CFFFFFFFF after ComputerNode's numbers does.
		text = text.Replace("[highlight]", GlobalFuncs.ColorToStr(highlightColor));
		text = text.Replace("[resetc]", GlobalFuncs.ColorToStr(Color.white));

		_pages.Clear();
		string page = null;
		foreach (string line in _text.FormatText(text).Split('\n')) {
			if (page == null) {
				page = line;
			} else if (_text.GetEstimatedMeshBoundsForString(page + "\n" + line).size.y > pageHeight) {
				_pages.Add(page);
				page = lastColorCode(page) + line;
			} else {
				page += "\n" + line;
			}
		}
		_pages.Add(page);

		_pageIndex = 0;
		startPage();
	}

	protected void startPage() {
		base.startScroll(_pages[_pageIndex]);
		_textHeight = _text.GetEstimatedMeshBoundsForString(fullString).size.y;
		// The click that brought the text up does not also show the whole page.
		_ignoreClick = true;
	}

	protected static bool isColorCodeAt(string str, int index) {
		return index + 10 <= str.Length && str[index] == '^' && str[index + 1] == 'C';
	}

	protected static string lastColorCode(string str) {
		int index = str.LastIndexOf("^C");
		if (index >= 0 && isColorCodeAt(str, index)) {
			return str.Substring(index, 10);
		}
		return string.Empty;
	}

	protected void showCurrentString() {
		_currentString = fullString.Substring(0, _currentStringIndex);
		_text.text = _currentString;
		_text.Commit();
	}

	void Update() {
		// Nothing to show before the first text.
		if (_pages.Count == 0) {
			return;
		}

		bool clicked = InputMan.mouseUp && !_ignoreClick;
		_ignoreClick = false;

		if (!base.done()) {
			_counter -= Time.deltaTime;
			if (_counter <= 0) {
				// As in ScrollingText, every second character plays the sound at a pitch within
				// 10% either way.
				if (_currentStringIndex % 2 == 0) {
					audio.pitch = Random.Range(0.9f, 1.1f);
					audio.PlayOneShot(typeSound);
				}

				// A colour code comes in whole, with the character after it.
				while (isColorCodeAt(fullString, _currentStringIndex)) {
					_currentStringIndex += 10;
				}
				_currentStringIndex = Mathf.Min(_currentStringIndex + 1, fullString.Length);
				showCurrentString();
				_counter = _currentScrollInterval;
			}

			// A click shows the rest of the page at once.
			if (clicked) {
				_currentStringIndex = fullString.Length;
				showCurrentString();
			}
		} else if (paused && clicked) {
			_pageIndex++;
			startPage();
		}
	}
}

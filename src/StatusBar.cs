using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Row of mission status items, labels and sprites, laid out left to right under this transform in
/// slots of the width each caller gives.
/// </summary>
public class StatusBar : MonoBehaviour {

	/// <summary>
	/// Left puts the item's origin at the start of its slot, as for text anchored at its left
	/// edge; Center puts it in the middle of the slot, as for sprites.
	/// </summary>
	public enum StatusBarAlign { Left, Center };

	public float itemSpacing = 0.25f;

	protected List<GameObject> _items = new List<GameObject>();
	protected float _nextX = 0;

	public void addStatusBarItem(GameObject item, float width) {
		addStatusBarItem(item, width, StatusBarAlign.Left);
	}

	public void addStatusBarItem(GameObject item, float width, StatusBarAlign align) {
		item.transform.parent = transform;
		item.transform.localScale = Vector3.one;

		float x = _nextX;
		if(align == StatusBarAlign.Center) {
			x += width / 2f;
		}
		item.transform.localPosition = new Vector3(x, 0, item.transform.localPosition.z);

		_items.Add(item);
		_nextX += width + itemSpacing;
	}

	/// <summary>
	/// Destroys the items, some of which their owners may already have destroyed, and starts the
	/// row again at the left.
	/// </summary>
	public void clearStatusBar() {
		foreach(GameObject item in _items) {
			if(item != null) {
				Destroy(item);
			}
		}
		_items.Clear();
		_nextX = 0;
	}
}

/*
 * Pops up a window announcing an item that was obtained, nothing found, or a program unlocked. It
 * toggles between the item panel and the program panel and slides the window to y 0. A click while
 * it is up closes it and sends "onItemGetClosed" to the close target. Important items, every
 * program unlock and the nothing window lock closing for a countdown. While locked, Update sets
 * the _FlashItem material value and shows a flashing sprite in place of the close button.
 */
using UnityEngine;

public class ItemGetWindow : MonoBehaviour {
	public tk2dTextMesh titleText;
	public tk2dTextMesh getText;
	public tk2dTextMesh descriptionText;
	public SpriteRenderer itemSprite;
	public tk2dTextMesh quantityText;

	public GameObject itemGetObjs;
	
	public GameObject programGetObjs;
	public SpriteRenderer programSprite;
	public tk2dTextMesh programNameText;
	public tk2dTextMesh programDescriptionText;

	public bool isUp = false;

	/// <summary>
	/// Seconds left before closing is allowed; when Update counts it to zero or below, _canClose
	/// becomes true.
	/// </summary>
	protected float _closeCounter;
	public tk2dButton closeButton;
	public tk2dSprite closeButtonSprite;
	public SpriteRenderer closeButtonSpriteFlash;
	/// <summary>
	/// Object that receives the "onItemGetClosed" message on close; it is replaced by each
	/// activation.
	/// </summary>
	protected GameObject _closeTarget;
	protected bool _canClose = true;

	public float importantCantCloseTime = 3.5f;

	/// <summary>
	/// Injected into the description through GlobalFuncs.ColorToStr so the inventory warnings stand
	/// out from the item description.
	/// </summary>
	protected Color highlightColor = new Color32(255,79,141,255);
	protected Color _textColor = new Color32(255,254,243,255);

	public AudioClip clickSound;

	public AudioClip importantItemGetSound;
	public AudioClip diskInsertSound;
	
	public void playDiskInsertSound() {
		GlobalAudio.instance.audio.PlayOneShot(diskInsertSound);
	}

	public void activateNothingWindow(GameObject closeTarget) {
		titleText.text = "NOTHING GET!";
		titleText.Commit();

		itemGetObjs.SetActive(true);
		programGetObjs.SetActive(false);

		isUp = true;
		_closeTarget = closeTarget;
		itemSprite.sprite = null;
		getText.text = "You got Nothing!";
		descriptionText.color = _textColor;
		descriptionText.text = "Because you already opened this attachment, there's nothing there now!";
		descriptionText.Commit();
		quantityText.gameObject.SetActive(false);
		
		GlobalAudio.instance.audio.PlayOneShot(importantItemGetSound);
		_canClose = false;
		// Half the important lock: with the default 3.5 seconds, closing opens after 1.75 seconds.
		_closeCounter = importantCantCloseTime/2;
		
		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f));
	}

	public void activateWindow(GameObject closeTarget, bool inInventory, InventoryItem item) {
		activateWindow(closeTarget, inInventory, item, false);
	}
	
	public void activateWindow(GameObject closeTarget, bool inInventory, InventoryItem item, bool isImportant) {
		titleText.text = "ITEM GET!";
		titleText.Commit();

		itemGetObjs.SetActive(true);
		programGetObjs.SetActive(false);

		isUp = true;
		_closeTarget = closeTarget;
		itemSprite.sprite = item.GetComponentInChildren<SpriteRenderer> ().sprite;
		// Any quantity other than 1, including 0, uses the plural name.
		if(item.quantity == 1) {
			getText.text = string.Format("You got {0}!", item.singularName);
		} else {
			getText.text = string.Format("You got {0}!", item.pluralName);
		}

		string itemTransferText = "The item has been placed in your inventory.";

		// Three outcomes. If the inventory is full and the item is permanent, it goes to the item
		// bank. If the inventory is full and the item is not permanent, it goes back in the node.
		// Otherwise, it goes into the inventory in the normal text colour.
		if(!inInventory && item.isPermanent) {
			descriptionText.color = Color.white;
			itemTransferText = string.Format("{0}Because your inventory is full, the item has been placed in your item bank.", GlobalFuncs.ColorToStr(highlightColor));
		} else if (!inInventory) {
			descriptionText.color = Color.white;
			itemTransferText = string.Format("{0}Because your inventory is full, you put the item back in the node.", GlobalFuncs.ColorToStr(highlightColor));
		} else {
			descriptionText.color = _textColor;
		}
		descriptionText.text = string.Format("{0}\n\n{1}", item.description, itemTransferText);
		descriptionText.Commit();

		if(item.usesQuantity) {
			quantityText.text = string.Format("x{0}", item.quantity);
			quantityText.Commit();
			quantityText.gameObject.SetActive(true);
		} else {
			quantityText.gameObject.SetActive(false);
		}
		
		// Non-important items leave _canClose and the counter unchanged, so they need no wait
		// unless an earlier lock is still counting down.
		if(isImportant) {
			GlobalAudio.instance.audio.PlayOneShot(importantItemGetSound);
			_canClose = false;
			_closeCounter = importantCantCloseTime;
		}

		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f));
	}

	public void activateForcedWindow(GameObject closeTarget, InventoryItem item) {
		activateForcedWindow(closeTarget, item, false);
	}
	public void activateForcedWindow(GameObject closeTarget, InventoryItem item, bool isImportant) {
		titleText.text = "ITEM GET!";
		titleText.Commit();

		itemGetObjs.SetActive(true);
		programGetObjs.SetActive(false);

		isUp = true;
		_closeTarget = closeTarget;
		itemSprite.sprite = item.GetComponentInChildren<SpriteRenderer> ().sprite;
		if(item.quantity == 1) {
			getText.text = string.Format("You got {0}!", item.singularName);
		} else {
			getText.text = string.Format("You got {0}!", item.pluralName);
		}
		
		// Always uses the highlighted forced message, whether or not there was room.
		string itemTransferText = string.Format("{0}By necessity, the item has been forced into your inventory.", GlobalFuncs.ColorToStr(highlightColor));
		
		descriptionText.color = Color.white;
		descriptionText.text = string.Format("{0}\n\n{1}", item.description, itemTransferText);
		descriptionText.Commit();
		
		if(item.usesQuantity) {
			quantityText.text = string.Format("x{0}", item.quantity);
			quantityText.Commit();
			quantityText.gameObject.SetActive(true);
		} else {
			quantityText.gameObject.SetActive(false);
		}

		if(isImportant) {
			GlobalAudio.instance.audio.PlayOneShot(importantItemGetSound);
			_canClose = false;
			_closeCounter = importantCantCloseTime;
		}
		
		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f));
	}

	public void activateProgramWindow(GameObject closeTarget, Program program) {
		titleText.text = "PROGRAM UNLOCKED!";
		titleText.Commit();

		itemGetObjs.SetActive(false);
		programGetObjs.SetActive(true);

		// Called directly before descriptiveName and description are read for the texts below.
		program.Start();

		isUp = true;
		_closeTarget = closeTarget;
		getText.text = string.Format ("{0} PROGRAM UNLOCKED!", program.descriptiveName.ToUpper());
		programNameText.text = program.descriptiveName;
		programNameText.Commit();
		programDescriptionText.text = program.description;
		programDescriptionText.Commit();

		GlobalAudio.instance.audio.PlayOneShot(importantItemGetSound);
		_canClose = false;
		_closeCounter = importantCantCloseTime;

		// Hides the program's objects, slides the program bank into view if the program is there,
		// and records the slot and name on the program. iTween then calls flyFromItemGetToSlot on
		// the program once the window finishes arriving.
		if(program.snapWhenReceived) {
			program.turnOffObjs();
			if(program.inBank) {
				iTween.MoveTo(PersistentHubManager.instance.programBank.gameObject, iTween.Hash("x", -24.25f, "time", 0.25f));
			}
			program.itemGetSlot = programNameText.transform.parent;
			program.itemGetString = programNameText.text;
			iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f, "oncompletetarget", program.gameObject, "oncomplete", "flyFromItemGetToSlot"));
		} else {
			iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f));
		}
	}

	public void closeButtonPressed() {
		if(isUp && _canClose) {
			if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
				return;
			}
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			// The message is sent before isUp is cleared, while the window still counts as up.
			_closeTarget.SendMessage("onItemGetClosed");
			isUp = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -48, "time", 0.5f));
		}
	}

	void Update () {
		if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
			return;
		}

		// A click anywhere counts as a close attempt; closeButtonPressed ignores it while
		// _canClose is false.
		if(isUp && InputMan.mouseUp) {
			closeButtonPressed();
		}

		if(_closeCounter > 0) {
			_closeCounter -= Time.deltaTime;
			if(_closeCounter <= 0) {
				_canClose = true;
			}
		}
		
		if(_canClose) {
			renderer.material.SetFloat("_FlashItem", 0);
			closeButtonSpriteFlash.material.SetFloat("_FlashItem", 0);
			closeButtonSpriteFlash.gameObject.SetActive(false);
			closeButton.gameObject.SetActive(true);
			closeButton.enabled = true;
			if(closeButtonSprite.spriteId == closeButtonSprite.GetSpriteIdByName("windowclose_inactive")) {
				closeButtonSprite.spriteId = closeButtonSprite.GetSpriteIdByName("windowclose_button");
			}
		} else {
			renderer.material.SetFloat("_FlashItem", 1);
			closeButtonSpriteFlash.material.SetFloat("_FlashItem", 1);
			closeButtonSpriteFlash.gameObject.SetActive(true);
			closeButton.gameObject.SetActive(false);
			closeButton.enabled = false;
			closeButtonSprite.spriteId = closeButtonSprite.GetSpriteIdByName("windowclose_inactive");
		}
	}
}

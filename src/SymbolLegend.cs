/*
 * Drives a slide-out legend panel that shows four symbol sprites. Setting the static shuffled
 * sprites and raising shouldUpdateLegend makes the next Update copy each shuffled sprite into its
 * renderer, or the default sprite when the shuffled one is null, and then clear the flag. The
 * panel opens by tweening legendObj to local x 7.5625 and closes by tweening it to -2.0, swapping
 * which of the open and close buttons is shown. It is forced closed while the program bank is
 * active and hidden while the program is in the bank.
 */
using UnityEngine;

public class SymbolLegend : Program {

	public GameObject legendObj;
	public GameObject openLegendButton;
	public GameObject closeLegendButton;
	public Sprite exitSprite;
	public Sprite mineSprite;
	public Sprite treasureSprite;
	public Sprite enemySprite;

	public SpriteRenderer exitSpriteRender;
	public SpriteRenderer mineSpriteRender;
	public SpriteRenderer treasureSpriteRender;
	public SpriteRenderer enemySpriteRender;

	/// <summary>
	/// Static, so one raise is consumed by whichever instance's Update sees it first.
	/// </summary>
	public static bool shouldUpdateLegend = false;
	public static Sprite shuffledExitSprite;
	public static Sprite shuffledMineSprite;
	public static Sprite shuffledTreasureSprite;
	public static Sprite shuffledEnemySprite;

	void Update() {
		
		if (shouldUpdateLegend) {
			
			shouldUpdateLegend = false;

			// Each of the four slots falls back on its own, so a null shuffled sprite restores
			// only that slot's default.
			if (shuffledExitSprite != null) {
				exitSpriteRender.sprite = shuffledExitSprite;
			} else {
				exitSpriteRender.sprite = exitSprite;
			}

			if (shuffledMineSprite != null) {
				mineSpriteRender.sprite = shuffledMineSprite;
			} else {
				mineSpriteRender.sprite = mineSprite;
			}

			if (shuffledTreasureSprite != null) {
				treasureSpriteRender.sprite = shuffledTreasureSprite;
			} else {
				treasureSpriteRender.sprite = treasureSprite;
			}

			if (shuffledEnemySprite != null) {
				enemySpriteRender.sprite = shuffledEnemySprite;
			} else {
				enemySpriteRender.sprite = enemySprite;
			}
		}

		// While the bank is active, slide the legend closed
		if (closeLegendButton.activeInHierarchy &&
		    PersistentHubManager.instance != null &&
		    PersistentHubManager.instance.programBank.bankActive)
		{

			openLegendButton.SetActive(true);
			closeLegendButton.SetActive(false);
			iTween.MoveTo(legendObj,iTween.Hash("islocal",true,"x",-2.0f,"time",0.25f));

		}

	}

	public override void Start () {
		base.Start();
		// The panel is hidden while the program sits in the bank and shown otherwise.
		legendObj.SetActive(!inBank);
	}

	public override void programClickedDuringBank() {
		base.programClickedDuringBank();
		legendObj.SetActive(!inBank);
	}

	public override void turnOffObjs() {
		legendObj.SetActive(false);
		base.turnOffObjs();
	}

	public override void snapIntoSlot() {
		legendObj.SetActive(true);
		base.snapIntoSlot();
	}

	public override void programPressed () {
		// Opening is ignored outside RUN_STATE or while player input is locked; closeLegendPressed
		// checks only the state.
		if (GridManager.instance.currentState != GridManager.GameState.RUN_STATE ||
		    GridManager.instance.player.inputLocked)
			return;

		GridManager.instance.playClickSound();

		openLegendButton.SetActive(false);
		closeLegendButton.SetActive(true);
		iTween.MoveTo(legendObj,iTween.Hash("islocal",true,"x",7.5625f,"time",0.25f));
	}

	/// <summary>
	/// Opens with no state check and no click sound.
	/// </summary>
	public void justOpenLegend() {
		openLegendButton.SetActive(false);
		closeLegendButton.SetActive(true);
		iTween.MoveTo(legendObj,iTween.Hash("islocal",true,"x",7.5625f,"time",0.25f));
	}

	public void closeLegendPressed() {
		if (GridManager.instance.currentState != GridManager.GameState.RUN_STATE)
			return;

		GridManager.instance.playClickSound();

		openLegendButton.SetActive(true);
		closeLegendButton.SetActive(false);
		iTween.MoveTo(legendObj,iTween.Hash("islocal",true,"x",-2.0f,"time",0.25f));
	}

}

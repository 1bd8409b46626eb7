/*
 * Models one node of the grid with eight directional exit flags, a line object drawn for each, and
 * hover highlighting that shows what entering it costs. A single static hoverNode makes sure only
 * one node is highlighted at a time. The distance label shows either comma-separated colored
 * distances to every enemy, or a clue or money marker, which Update keeps visible until
 * activateClue or activateMoney spends it. isNeighboringPos is the link test used by allNeighbors,
 * by die and by enemy pathing. When a node dies, it removes the matching exit from each linked
 * neighbor, so no node still links to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ComputerNode : GridPiece {
	public enum NodeType {
		Normal,
		Treasure,
		Stakeout,
		Vault
	}
	public NodeType nodeType;

	/// <summary>
	/// activateMoney picks one entry at random and builds the text id "moneytext/&lt;entry&gt;"
	/// from it.
	/// </summary>
	public string[] moneyfiles;


	public GameObject upLine;
	public GameObject upRightLine;
	public GameObject rightLine;
	public GameObject downRightLine;
	public GameObject downLine;
	public GameObject downLeftLine;
	public GameObject leftLine;
	public GameObject upLeftLine;

	/// <summary>
	/// These flags are the source of truth for links. isNeighboringPos and exitDir read them, and
	/// Start or updateLines copy them onto the line objects.
	/// </summary>
	public bool upExit;
	public bool upRightExit;
	public bool rightExit;
	public bool downRightExit;
	public bool downExit;
	public bool downLeftExit;
	public bool leftExit;
	public bool upLeftExit;

	public Sprite normalSprite;
	public Sprite yellowSprite;
	public Sprite greenSprite;
	public Sprite redSprite;
	public Sprite brightRedSprite;

	/// <summary>
	/// highlight turns this level into a cost with securityLevelToPrice.
	/// </summary>
	public int securityLevel = 1;
	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so the defaults give k from 2 to 6 and a
	/// payout from 10 to 30.
	/// </summary>
	public int minMoneyK = 2;
	public int maxMoneyK = 7;


	public Sprite brightWarpSprite;

	public tk2dTextMesh distText;

	/// <summary>
	/// This is the sprite pair currently in use. highlight and deHighlight swap between its two
	/// halves, and changeSprite replaces both.
	/// </summary>
	protected Sprite _normalSprite;
	protected Sprite _highlightSprite;

	public GameObject explosionPrefab;

	public bool hasClue;
	public bool hasMoney;
	public Color specialColor;

	/// <summary>
	/// When set, the distance text stays visible through deactivateDistText and Update refreshes it
	/// every frame.
	/// </summary>
	public bool perpetualActive;

	protected bool _siphoned;


	public GameObject screenSprite;
	
	/// <summary>
	/// Level 1 costs 5 and level 3 costs 15. At level 0 or below, highlight doesn't show the cost
	/// label.
	/// </summary>
	public static int securityLevelToPrice(int secLevel) {
		return secLevel*5;
	}

	/// <summary>
	/// Colors for distances 0 to 4 and above. Both 0 and "high" are grey.
	/// </summary>
	public static Color zeroColor = new Color32(137,137,137,255);

	public static Color oneColor = new Color32(53,108,218,255);
	public static Color twoColor = new Color32(53,180,54,255);
	public static Color threeColor = new Color32(218,69,69,255);
	public static Color fourColor = new Color32(171,72,109,255);
	public static Color highColor = new Color32(137,137,137,255);

	public bool siphoned {
		get {
			return _siphoned;
		}
	}

	protected bool _highlighted;

	/// <summary>
	/// Call this after changing exit flags at runtime so the drawn links match them.
	/// </summary>
	public void updateLines() {
		upLine.SetActive(upExit);
		upRightLine.SetActive(upRightExit);
		rightLine.SetActive(rightExit);
		downRightLine.SetActive(downRightExit);
		downLine.SetActive(downExit);
		downLeftLine.SetActive(downLeftExit);
		leftLine.SetActive(leftExit);
		upLeftLine.SetActive(upLeftExit);
	}

	/// <summary>
	/// Keeps the current highlight state, so a hovered node switches straight to the new highlight
	/// sprite.
	/// </summary>
	public void changeSprite(Sprite sprite, Sprite highlightSprite) {
		_normalSprite = sprite;
		_highlightSprite = highlightSprite;
		if(_highlighted) {
			_spriteRender.sprite = highlightSprite;
		}
		else {
			_spriteRender.sprite = _normalSprite;
		}
	}

	/// <summary>
	/// Writes one entry per enemy, in list order. Each entry is a color code, the distance, then
	/// ^CFFFFFFFF to switch back to white. For example, enemies at 1 and 5 give
	/// "&lt;blue&gt;1^C…,&lt;grey&gt;5^C…". With no enemies the text is empty but is still shown.
	/// </summary>
	public virtual void updateDistText() {
		string txt = string.Empty;
		for(int i=0;i<GridManager.instance.enemies.Count;i++) {
			int dist = GridManager.instance.distToPiece(_gridPos,GridManager.instance.enemies[i]);
			string colorString = GlobalFuncs.ColorToStr(distToColor(dist));
			txt += string.Format("{0}{1}^CFFFFFFFF",colorString,dist);
			if(i<GridManager.instance.enemies.Count-1) {
				txt += ",";
			}
		}
		distText.text = txt;
		distText.Commit();
		distText.gameObject.SetActive(true);
	}

	public virtual void deactivateDistText() {
		if(!perpetualActive)
			distText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Negative distances also fall through to highColor.
	/// </summary>
	public static Color distToColor(int dist) {
		if(dist==0) {
			return zeroColor;
		}
		else if(dist==1) {
			return oneColor;
		}
		else if(dist==2) {
			return twoColor;
		}
		else if(dist==3) {
			return threeColor;
		}
		else if(dist==4) {
			return fourColor;
		}
		else {
			return highColor;
		}
	}

	/// <summary>
	/// Counts as activated only while the label is visible and isn't taken up by a clue or money
	/// marker.
	/// </summary>
	public virtual bool nodeActivated() {
		return distText.gameObject.activeInHierarchy && !hasClue && !hasMoney;
	}

	/// <summary>
	/// Variant for a single number. It colors the label with the same table as distToColor, but a
	/// negative distance leaves the color as it was.
	/// </summary>
	public void updateDistText(int dist) {
		distText.text = dist.ToString();
		if(dist==0) {
			distText.color=zeroColor;
		}
		else if(dist==1) {
			distText.color=oneColor;
		}
		else if(dist==2) {
			distText.color=twoColor;
		}
		else if(dist==3) {
			distText.color=threeColor;
		}
		else if(dist==4) {
			distText.color=fourColor;
		}
		else if(dist>4) {
			distText.color=highColor;
		}
		distText.Commit();
	}

	/// <summary>
	/// Only one node is hovered across all nodes. Setting a new value de-highlights the old node
	/// first, and setting the same node again does nothing.
	/// </summary>
	protected static ComputerNode _hoverNode = null;
	public static ComputerNode hoverNode {
		get {
			return _hoverNode;
		}
		set {
			if(_hoverNode!=value) {
				if(_hoverNode!=null) {
					_hoverNode.deHighlight();
				}
				_hoverNode = value;
				if(_hoverNode!=null) {
					_hoverNode.highlight();
				}
			}
		}
	}

	public virtual void deHighlight() {
		_spriteRender.sprite = _normalSprite;
		_highlighted = false;
		// The cost label belongs to GridManager and is shared, so hiding it here clears it for
		// whichever node set it.
		GridManager.instance.moveMoneyText.gameObject.SetActive(false);
	}

	public virtual void highlight() {
		_spriteRender.sprite = _highlightSprite;
		_highlighted = true;

		// While the player is locked the text isn't rewritten, but the label is still placed and
		// shown below if the price is positive.
		if(!GridManager.instance.player.locked) {
			GridManager.instance.moveMoneyText.text = string.Format("-{0}",GridManager.instance.moneyToStr(securityLevelToPrice(securityLevel)));
			GridManager.instance.moveMoneyText.Commit();
		}
		if(securityLevelToPrice(securityLevel)>0) {
			// Puts the label at the node's top edge, half the sprite height above its center, and
			// keeps the label's own depth.
			Vector3 placeLocal = transform.localPosition+(Vector3.up)*(_spriteRender.sprite.bounds.size.y/2.0f);
			GridManager.instance.moveMoneyText.transform.localPosition = new Vector3(placeLocal.x,
				placeLocal.y,GridManager.instance.moveMoneyText.transform.localPosition.z);
			GridManager.instance.moveMoneyText.gameObject.SetActive(true);
		}
	}

	public virtual void activateBorder() {
	}

	public virtual void deactivateBorder() {
	}

	// Use this for initialization
	public override void Start () {
		// Sprites and type are set before base.Start runs.
		_highlightSprite = yellowSprite;
		_normalSprite = normalSprite;
		_type = GridPiece.NODE_TYPE;
		base.Start();

		// Same as updateLines, so the links are drawn as soon as the node starts.
		upLine.SetActive(upExit);
		upRightLine.SetActive(upRightExit);
		rightLine.SetActive(rightExit);
		downRightLine.SetActive(downRightExit);
		downLine.SetActive(downExit);
		downLeftLine.SetActive(downLeftExit);
		leftLine.SetActive(leftExit);
		upLeftLine.SetActive(upLeftExit);
		
	}

	public virtual void activateClue() {
		GridManager.instance.mission.activateClue();
			
		// Clearing the flag ends the "?" marker and lets the label be used for distances again.
		hasClue = false;
	}
	public virtual void activateMoney() {
		// The multiplier is picked first, and the text shown to the player carries the same amount
		// that was added.
		int moneyGet = UnityEngine.Random.Range(minMoneyK,maxMoneyK)*5;
		string textId = string.Format("moneytext/{0}",GlobalFuncs.getRandom<string>(moneyfiles));
		GridManager.instance.player.changeMoney(moneyGet);

		GridManager.instance.textWindow.activateText(
			RandomTextParser.moneyText(textId,GridManager.instance.mission.enemyName,moneyGet),true);

		hasMoney = false;
	}

	public override void Update () {
		base.Update();
		// Refreshes every frame only for perpetually active nodes that have no marker.
		if(distText.gameObject.activeSelf && !hasClue && !hasMoney && perpetualActive) {
			updateDistText();
		}
		// A marker is written only while the label is hidden, so it is set once when it appears. A
		// clue takes priority over money, and money shows as "e" when money counts as energy.
		if(hasClue && !distText.gameObject.activeInHierarchy) {
			distText.text = string.Format("{0}?^CFFFFFFFF",GlobalFuncs.ColorToStr(specialColor));
			distText.gameObject.SetActive(true);
		}
		else if(hasMoney && !distText.gameObject.activeInHierarchy) {
			distText.text = string.Format("{0}$^CFFFFFFFF",GlobalFuncs.ColorToStr(specialColor));
			if(GridManager.instance.moneyIsEnergy) {
				distText.text = string.Format("{0}e^CFFFFFFFF",GlobalFuncs.ColorToStr(specialColor));
			}
			distText.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Maps a direction to its exit flag. Any other value returns false.
	/// </summary>
	public bool exitDir(GridPiece.Dir dir) {
		switch (dir) {
		case GridPiece.Dir.UP:
			return upExit;
		case GridPiece.Dir.UPRIGHT:
			return upRightExit;
		case GridPiece.Dir.RIGHT:
			return rightExit;
		case GridPiece.Dir.DOWNRIGHT:
			return downRightExit;
		case GridPiece.Dir.DOWN:
			return downExit;
		case GridPiece.Dir.DOWNLEFT:
			return downLeftExit;
		case GridPiece.Dir.LEFT:
			return leftExit;
		case GridPiece.Dir.UPLEFT:
			return upLeftExit;
		default:
			return false;
		}
	}

	/// <summary>
	/// Yields lazily, in allDirs order, only positions inside the grid that this node links to and
	/// that hold a live node.
	/// </summary>
	public IEnumerable<Vector2> allNeighbors() {
		foreach(Dir dir in GridPiece.allDirs) {
				Vector2 point = GridPiece.pointFromDir(_gridPos, dir);
				if(GridManager.instance.inGrid(point) && isNeighboringPos(point)) {
					yield return point;
				}
		}
	}

	public override void die() {
		// The explosion and unlinking run only on the first death. base.die is called every time.
		if(_alive) {
			Instantiate(explosionPrefab,transform.position,Quaternion.identity);

			if(hoverNode==this) {
				hoverNode = null;
			}

			// Removes the reverse link on each linked neighbor. For example, the neighbor above
			// loses its down exit and its down line.
			foreach(Dir dir in GridPiece.allDirs) {
				Vector2 point = GridPiece.pointFromDir(_gridPos, dir);
				if(GridManager.instance.inGrid(point) && isNeighboringPos(point)) {
					ComputerNode neighborNode = GridManager.instance.currentNode(point);
					if(neighborNode!=null) {
						switch (dir) {
						case Dir.UP:
							neighborNode.downExit = false;
							neighborNode.downLine.SetActive(false);
							break;
						case Dir.UPRIGHT:
							neighborNode.downLeftExit = false;
							neighborNode.downLeftLine.SetActive(false);
							break;
						case Dir.RIGHT:
							neighborNode.leftExit = false;
							neighborNode.leftLine.SetActive(false);
							break;
						case Dir.DOWNRIGHT:
							neighborNode.upLeftExit = false;
							neighborNode.upLeftLine.SetActive(false);
							break;
						case Dir.DOWN:
							neighborNode.upExit = false;
							neighborNode.upLine.SetActive(false);
							break;
						case Dir.DOWNLEFT:
							neighborNode.upRightExit = false;
							neighborNode.upRightLine.SetActive(false);
							break;
						case Dir.LEFT:
							neighborNode.rightExit = false;
							neighborNode.rightLine.SetActive(false);
							break;
						case Dir.UPLEFT:
							neighborNode.downRightExit = false;
							neighborNode.downRightLine.SetActive(false);
							break;
						}
					}

				}
			}
		}
		base.die();
	}

	/// <summary>
	/// Needs a live node at the position and this node's exit flag for that exact offset, where y+1
	/// is UP. Only this node's flag is checked, not the neighbor's. Positions that aren't adjacent
	/// return false.
	/// </summary>
	public bool isNeighboringPos(Vector2 neighborPos) {
		ComputerNode neighborNode = GridManager.instance.currentNode(neighborPos);
		if(neighborNode==null || !neighborNode.alive) {
			return false;
		}
		else if(neighborPos.x==_gridPos.x && neighborPos.y==_gridPos.y+1) {
			return upExit;
		}
		else if(neighborPos.x==_gridPos.x+1 && neighborPos.y==_gridPos.y+1) {
			return upRightExit;
		}
		else if(neighborPos.x==_gridPos.x+1 && neighborPos.y==_gridPos.y) {
			return rightExit;
		}
		else if(neighborPos.x==_gridPos.x+1 && neighborPos.y==_gridPos.y-1) {
			return downRightExit;
		}
		else if(neighborPos.x==_gridPos.x && neighborPos.y==_gridPos.y-1) {
			return downExit;
		}
		else if(neighborPos.x==_gridPos.x-1 && neighborPos.y==_gridPos.y-1) {
			return downLeftExit;
		}
		else if(neighborPos.x==_gridPos.x-1 && neighborPos.y==_gridPos.y) {
			return leftExit;
		}
		else if(neighborPos.x==_gridPos.x-1 && neighborPos.y==_gridPos.y+1) {
			return upLeftExit;
		}
		else {
			return false;
		}

	}

	/// <summary>
	/// Shows the screen sprite and marks the node as siphoned. unsiphonNode only clears the flag.
	/// </summary>
	public virtual void siphonNode() {
		_siphoned = true;
		screenSprite.SetActive(true);
	}

	public virtual void unsiphonNode() {
		_siphoned = false;
	}

	
}

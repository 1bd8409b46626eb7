/*
 * Computer node that shows a symbol for the number of treasure pieces in its neighbouring cells,
 * instead of the usual distance text.
 */
using UnityEngine;

public class NeighborComputerNode : ComputerNode {
	
	public GameObject oneSymbol;
	public GameObject twoSymbol;
	public GameObject threeSymbol;
	public GameObject fourSymbol;
	public GameObject fiveSymbol;
	public GameObject sixSymbol;
	public GameObject sevenSymbol;
	public GameObject eightSymbol;
	public GameObject zeroSymbol;
	
	protected GameObject _currentSymbol;
	
	public override void updateDistText() {
		int numTreasures = 0;
		// Counts every treasure-typed occupant, so two treasures in one neighbouring cell add 2.
		foreach(Vector2 neighbor in allNeighbors()) {
			foreach(GridPiece inhabitant in GridManager.instance.currentGridInhabitants(neighbor)) {
				if(inhabitant.hasType(TREASURE_TYPE)) {
					numTreasures++;
				}
			}
		}
		GameObject newSymbol = numToSymbol(numTreasures);
		// The old symbol is hidden only when the symbol changes. Counts above 8 map to null, which
		// leaves no symbol showing.
		if(_currentSymbol != newSymbol && _currentSymbol != null) {
			_currentSymbol.SetActive(false);
		}
		_currentSymbol = newSymbol;
		if(_currentSymbol != null) {
			_currentSymbol.SetActive(true);
		}
		// The numeric text stays hidden unless the node has a clue or money.
		if(!hasClue && !hasMoney) {
			distText.gameObject.SetActive(false);
		}
	}
	
	protected GameObject numToSymbol(int num) {
		switch(num) {
		case 0:
			return zeroSymbol;
		case 1:
			return oneSymbol;
		case 2:
			return twoSymbol;
		case 3:
			return threeSymbol;
		case 4:
			return fourSymbol;
		case 5:
			return fiveSymbol;
		case 6:
			return sixSymbol;
		case 7:
			return sevenSymbol;
		case 8:
			return eightSymbol;
		}
		return null;
	}
	
	public override void Update() {
		base.Update();
		// While a symbol is showing and the node has neither clue nor money, the count is
		// recomputed every frame.
		if(_currentSymbol != null && _currentSymbol.activeSelf && !hasClue && !hasMoney) {
			updateDistText();
		}
	}
	
	/// <summary>
	/// Empty, so requests to deactivate the distance text have no effect on this node.
	/// </summary>
	public override void deactivateDistText() {}
}

/*
 * Points a compass arrow at the enemy piece, using only eight fixed directions. updateClueText
 * compares the enemy's grid position with this node's and keeps the current direction while it
 * still matches. Otherwise it switches to the direction that does match, then sets the inherited
 * angle and offset fields and rotates the arrow. With no enemy the arrow is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchBigCompassNode : MatchCompassNode {
	public override void updateClueText(){
		if (MatchManager.instance.enemy != null){
			(arrowSprite.renderer as SpriteRenderer).color = Color.white;
			MatchPiece enemy = MatchManager.instance.enemy;
			bool stillCorrect = false;
			// The diagonal checks need both axes to differ, so at most one of the four adds an
			// entry. For example, a node at (2,2) with the enemy at (4,5) gives UPRIGHT.
			List<MatchPiece.Dir> possibleDirs = new List<MatchPiece.Dir>();
			if (enemy.gridPos.y > _gridPos.y){
				if (enemy.gridPos.x > _gridPos.x){
					possibleDirs.Add(MatchPiece.Dir.UPRIGHT);
					if (_currentArrowDir == MatchPiece.Dir.UPRIGHT) stillCorrect = true;
				}
			}

			if (enemy.gridPos.y > _gridPos.y){
				if (enemy.gridPos.x < _gridPos.x){
					possibleDirs.Add(MatchPiece.Dir.UPLEFT);
					if (_currentArrowDir == MatchPiece.Dir.UPLEFT) stillCorrect = true;
				}
			}

			if (enemy.gridPos.y < _gridPos.y){
				if (enemy.gridPos.x > _gridPos.x){
					possibleDirs.Add(MatchPiece.Dir.DOWNRIGHT);
					if (_currentArrowDir == MatchPiece.Dir.DOWNRIGHT) stillCorrect = true;
				}
			}

			if (enemy.gridPos.y < _gridPos.y){
				if (enemy.gridPos.x < _gridPos.x){
					possibleDirs.Add(MatchPiece.Dir.DOWNLEFT);
					if (_currentArrowDir == MatchPiece.Dir.DOWNLEFT) stillCorrect = true;
				}
			}

			// Cardinal directions are tried only when no diagonal fits, meaning the enemy shares a
			// row or column. If the enemy shares this node's cell, the list stays empty and the
			// old direction is kept.
			if (possibleDirs.Count == 0){
				if (enemy.gridPos.y > _gridPos.y){
					possibleDirs.Add(MatchPiece.Dir.UP);
					if (_currentArrowDir == MatchPiece.Dir.UP) stillCorrect = true;
				}

				if (enemy.gridPos.x > _gridPos.x){
					possibleDirs.Add(MatchPiece.Dir.RIGHT);
					if (_currentArrowDir == MatchPiece.Dir.RIGHT) stillCorrect = true;
				}

				if (enemy.gridPos.y < _gridPos.y){
					possibleDirs.Add(MatchPiece.Dir.DOWN);
					if (_currentArrowDir == MatchPiece.Dir.DOWN) stillCorrect = true;
				}

				if (enemy.gridPos.x < _gridPos.x){
					possibleDirs.Add(MatchPiece.Dir.LEFT);
					if (_currentArrowDir == MatchPiece.Dir.LEFT) stillCorrect = true;
				}
			}

			// The list holds at most one entry, so whenever the arrow no longer matches, the
			// random pick returns that entry.
			if (!stillCorrect){
				if (possibleDirs.Count > 0){
					_currentArrowDir = GlobalFuncs.getRandom(possibleDirs);
				}
			}

			// Angles and offsets are updated only while the arrow is active in the hierarchy.
			// Diagonals get offsets of 40 and -40, and cardinals get zero.
			if (arrowSprite.gameObject.activeInHierarchy){
				switch(_currentArrowDir){
					case MatchPiece.Dir.UP:
						_targetAngle = 90;
						_leftOffset = 0;
						_rightOffset = 0;
						break;
					case MatchPiece.Dir.UPRIGHT:
						_targetAngle = 45;
						_leftOffset = 40;
						_rightOffset = -40;
						break;
					case MatchPiece.Dir.RIGHT:
						_targetAngle = 0;
						_leftOffset = 0;
						_rightOffset = 0;
						break;
					case MatchPiece.Dir.DOWNRIGHT:
						_targetAngle = -45;
						_leftOffset = 40;
						_rightOffset = -40;
						break;
					case MatchPiece.Dir.DOWN:
						_targetAngle = -90;
						_leftOffset = 0;
						_rightOffset = 0;
						break;
					case MatchPiece.Dir.DOWNLEFT:
						_targetAngle = -135;
						_leftOffset = 40;
						_rightOffset = -40;
						break;
					case MatchPiece.Dir.LEFT:
						_targetAngle = 180;
						_leftOffset = 0;
						_rightOffset = 0;
						break;
					case MatchPiece.Dir.UPLEFT:
						_targetAngle = 135;
						_leftOffset = 40;
						_rightOffset = -40;
						break;
				}
				arrowSprite.localRotation = Quaternion.Euler(0, 0, _targetAngle);
			}
		}else{
			arrowSprite.gameObject.SetActive(false);
		}
	}
}

/*
 * Loads text templates from Resources and fills their tokens with enemy names, money amounts
 * formatted by GridManager, directions and locations. Intro texts can add behaviour paragraphs
 * after a blank line, and each paragraph's ENEMY token takes the matching enemy's name. Each call
 * loads the asset again by filename.
 */
using UnityEngine;

public class RandomTextParser {
	public RandomTextParser() {
		
	}
	
	public static string introText(string filename,string enemyName,int money) {
		return introText(filename,enemyName,money,string.Empty);
	}
	
	public static string introText(string filename,string enemyName,int money,string enemyBehaviour) {
		TextAsset file = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		string ret = file.text.Replace("ENEMY",enemyName)
		                      .Replace("MONEY",GridManager.instance.moneyToStr(money));
		// An empty behaviour adds nothing, which is how the three-argument overload gets a plain
		// intro.
		if(enemyBehaviour != string.Empty) {
			ret += string.Format("\n\n{0}",enemyBehaviour.Replace("ENEMY",enemyName));
		}
		
		return ret;
	}
	
	public static string secondEnemyIntro(string filename,string enemyName,string secondEnemyName,int money,string enemyBehavior,string secondEnemyBehavior) {
		TextAsset file = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		// This template uses ENEMY1 and ENEMY2, while both behaviour texts use plain ENEMY, each
		// filled with its own enemy's name.
		string ret = file.text.Replace("ENEMY1",enemyName)
							  .Replace("MONEY",GridManager.instance.moneyToStr(money))
							  .Replace("ENEMY2",secondEnemyName);
		if(enemyBehavior != string.Empty) {
			ret += string.Format("\n\n{0}",enemyBehavior.Replace("ENEMY",enemyName));
		}
		if(secondEnemyBehavior != string.Empty) {
			ret += string.Format("\n\n{0}",secondEnemyBehavior.Replace("ENEMY",secondEnemyName));
		}
		
		return ret;
	}
	
	public static string clueText(string filename,string enemyName,string direction) {
		TextAsset file = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		return file.text.Replace("ENEMY",enemyName).Replace("DIR",direction);
	}
	
	/// <summary>
	/// numNeighbors is written as decimal digits, so a value of 3 turns each N into 3.
	/// </summary>
	public static string treasureClueText(string filename,string direction,int numNeighbors,string location) {
		TextAsset file = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		// N is filled first, so the N in a direction or location (DOWN, NEAR, CENTER) is kept as is.
		return file.text.Replace("N",numNeighbors.ToString()).Replace("DIR",direction).Replace("LOC",location);
	}
	
	/// <summary>
	/// Fills the same MONEY and ENEMY tokens as the intro, in the opposite order.
	/// </summary>
	public static string moneyText(string filename,string enemyName,int money) {
		TextAsset file = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		return file.text.Replace("MONEY",GridManager.instance.moneyToStr(money)).Replace("ENEMY",enemyName);
	}
}

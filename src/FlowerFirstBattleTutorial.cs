/*
 * Variant of FlowerTutorial3 for the first battle. It opens with its own intro chat, and a static
 * flag is true from Start until the object is destroyed. After each explosion it either reports a
 * missed bomb or explains a bomb that landed on the enemy's tile.
 */
using UnityEngine;

public class FlowerFirstBattleTutorial : FlowerTutorial3
{
	protected bool _onBombExplained;
	public static bool firstBattleActive = false;
	
	// Use this for initialization
	void Start () {
		firstBattleActive = true;
	}
	void OnDestroy() {
		firstBattleActive = false;
	}
	
	public override void onNewLevelLoad() {
		chat("flower/flower3intro", "@RADSTRO.CHAT");
	}
	
	public override void onGameState() {
		chat("flower/flower3intro", "@RADSTRO.CHAT");
	}
	
	public override void onFinishExplosion() {
		// The miss message (enemy still alive with more than one action left) takes priority. The
		// bomb-on-enemy message shows at most once per instance, and _bombTileActivated is cleared
		// either way.
		if(_bombTileActivated && MatchManager.instance.actions > 1 && MatchManager.instance.enemy != null && MatchManager.instance.enemy.alive)
		{
			MatchManager.instance.activateChatWindow("flower/flowerVisbattlemissed", "@RADSTRO.CHAT");
		}else if(!_onBombExplained && MatchManager.instance.actions > 1 && MatchManager.instance.enemy != null && bombOnEnemy()) {
			MatchManager.instance.activateChatWindow("flower/flowerVisbombonenemy", "@RADSTRO.CHAT");
			_onBombExplained = true;
		}
		_bombTileActivated = false;
	}

	/// <summary>
	/// True only when the tile under the enemy is Frag, BigFrag or BiggestFrag. A missing tile
	/// counts as false.
	/// </summary>
	protected bool bombOnEnemy()
	{
		var t1 = MatchManager.instance.getTile(MatchManager.instance.enemy.gridPos);
		if(t1 == null)
			return false;
		if(t1.matchType == MatchTile.MatchType.Frag || t1.matchType == MatchTile.MatchType.BigFrag ||
		   t1.matchType == MatchTile.MatchType.BiggestFrag)
			return true;
		
		return false;
	}

	public override void onEnemyApproachClose() {
		if(!_battleIntro) {
			chat("flower/flowerVisBattleIntro", "SELF.CHAT");
			_battleIntro = true;
		}
	}

	public override void onBattleFinished() {
		chat("flower/flower3afterbattle", "SELF.CHAT");
	}
}

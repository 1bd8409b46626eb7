/*
 * A fire piece that, when initialized, kills every other piece on its cell and removes itself once
 * done becomes true. If fragInvincibleEnemies is set, it first strips invincibility from
 * invincible enemies on that cell.
 */
using UnityEngine;

public class MatchExplosion : MatchPiece
{
    public bool done;
    public bool fragInvincibleEnemies;


    public override void init()
    {
        // FIRE_TYPE replaces any earlier type bits before base.init; adjacent frag tiles read this
        // type to chain their blasts.
        _type = FIRE_TYPE;
        base.init();


        foreach (MatchPiece target in MatchManager.instance.currentGridInhabitants(_gridPos))
        {
            if (target != this)
            {
                if (fragInvincibleEnemies &&
                    target.hasType(ENEMY_TYPE) &&
                    (target as MatchEnemy).isInvincible)
                {
                    (target as MatchEnemy).removeInvincibility();
                }
                target.die();
            }
        }

        if (Tutorial.instance != null)
        {
            Tutorial.instance.onActivateBomb();
        }
    }

    public override void Update()
    {
        base.Update();

        if (done)
        {
            die();
        }
    }
}

/*
 * A piece that counts as fire only when isFlame is set, and removes itself once done becomes true.
 */
using UnityEngine;

public class MatchFlame : MatchPiece
{
    public bool done;
    public bool isFlame = true;


    public override void init()
    {
        if (isFlame)
        {
            _type = FIRE_TYPE;
        }
        base.init();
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

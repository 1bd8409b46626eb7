/*
 * A dungeon node that can hold a squid, shows ink, and reveals enemy distances. onFreeze kills any
 * squid on the node and either pins the node open for good or schedules deactivation after one
 * second. Update counts that second down only while the node is not revealing, then hides the text
 * through deactivateDistText. updateDistText fills the text with the distance to each enemy, "-1"
 * when there are none, "No" during the post-freeze reveal, or blank after a squid is killed.
 */
using UnityEngine;

public class SquidNode : DungeonComputerNode {
    
    public Animator inkSprite;
    protected bool _deactivateAfterReveal = false;
    protected bool _hadSquid = false;
    protected float _freezeCounter = 0f;
    protected bool _neverDeactivate = false;

    public override void Update()
    {
        base.Update();

        // The ink animator mirrors the node's Explored flag every frame.
        inkSprite.SetBool("Explored", _anim.GetBool("Explored"));

        // The one-second countdown only runs while the node is not revealing, so a player standing
        // on a visible ink node holds it open.
        if (_deactivateAfterReveal && !isRevealing())
        {
            if (_freezeCounter > 0)
            {
                _freezeCounter -= Time.deltaTime;
            }

            if (_freezeCounter <= 0)
            {
                deactivateDistText();
                _deactivateAfterReveal = false;
            }
        }

    }

    public bool isRevealing()
    {
        // Revealing needs both the player on this node or the node activated, and the ink sprite
        // renderer enabled.
        return (GridManager.instance.player.gridPos == _gridPos || _activated) && inkSprite.GetComponent<SpriteRenderer>().enabled;
    }

    public void onFreeze()
    {
        bool hadSquid = false;
        foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(_gridPos))
        {
            if (piece.hasType(SQUID_TYPE))
            {
                hadSquid = true;
                piece.die();
            }
        }

        _hadSquid = hadSquid;

        // don't deactivate
        if (hadSquid && GridManager.instance.enemies.Count == 1)
        {
            _neverDeactivate = true;
        }
        else
        {
            _deactivateAfterReveal = true;
            _freezeCounter = 1f;
        }

        updateDistText();
    }

    public override void updateDistText()
    {
        if (_waitOneFrameToActivate)
        {
            _waitOneFrameToActivate = false;
            return;
        }

        

        if (!_activated)
        {
            // On first activation, each neighbor gets a half-scale transfer object that eases 3.4
            // units toward it over 0.5 s and then calls midTransfer on itself.
            foreach (Vector2 neighbor in allNeighbors())
            {
                GameObject dataTransferObj = Instantiate(dataTransferPrefab) as GameObject;
                dataTransferObj.transform.parent = GridManager.instance.transform;
                dataTransferObj.transform.localScale = Vector3.one * 0.5f;

                Vector2 mypos = new Vector2(x, y);
                Vector2 truepos = mypos + ((GridManager.instance.toActualCoord(neighbor) - mypos).normalized *
                    3.4f);
                dataTransferObj.transform.localPosition = new Vector3(x, y, z + 0.05f);                                                                     
				iTween.MoveTo(dataTransferObj, iTween.Hash(
                    "islocal", true,
					"x", truepos.x,
                    "y", truepos.y,
					"time", 0.5f,
					"oncompletetarget", dataTransferObj,
					"oncomplete", "midTransfer",
					"easetype", iTween.EaseType.easeInSine)
					);
            }
        }

        // Despite the name, this is true when the node was not active before this call.
        bool alreadyActivated = !_activated;
        _activated = true;
        _currentSymbol = zeroSymbol;
        string valToPut = string.Empty;
        if (_neverDeactivate || _hadSquid)
        {
            valToPut = string.Empty;
        }
        else if (_deactivateAfterReveal && !_hadSquid)
        {
            valToPut = "No";
        }
        else if (GridManager.instance.enemies.Count == 0)
        {
            valToPut = "-1";
        }
        else
        {
            // One distance per enemy in list order, joined by commas: enemies at distances 2 and 5
            // give "2,5".
            for (int i = 0; i < GridManager.instance.enemies.Count; ++i)
            {
                int dist = GridManager.instance.distToPiece(_gridPos, GridManager.instance.enemies[i]);

                valToPut += dist.ToString();
                if (i < GridManager.instance.enemies.Count - 1)
                {
                    valToPut += ",";
                }
            }
        }

        // A node that was already active keeps its text when the value is unchanged or "No", so it
        // skips the refresh and face animation below.
        bool usingOld = (valToPut == distText.text || valToPut == "No");
        _hadSquid = false;

        if (usingOld && !alreadyActivated)
        {
            return;
        }
        
        distText.text = valToPut;
        distText.Commit();
        distText.gameObject.SetActive(true);

        Invoke("activateFace", 0.3125f);

        // "Empty" reflects whether anything is buried at this node.
        if (GridManager.instance.getBuried(_gridPos) != null)
        {
            _anim.SetBool("Empty", false);
        }
        else
        {
            _anim.SetBool("Empty", true);
        }

        _anim.SetBool("Explored", true);
    }

    public override void deactivateDistText()
    {
        // The node stays visible while the player is heading onto it or while it is pinned open.
        if (GridManager.instance.player.nextPoint == _gridPos || _neverDeactivate)
        {
            return;
        }

        _activated = false;
        _anim.SetBool("Explored", false);

        _anim.Play("NodeReTurning");

            
        distText.gameObject.SetActive(false);
    }
}

/*
 * Runs one dungeon grid node. Its symbol shows how many neighbouring cells hold a buried piece or
 * a hidden virus, and its children show those neighbours' icons. updateDistText activates the node
 * and is then called again from Update every frame. An early return keeps the face, shuffle and
 * icon layout from being redone while the count and icons stay unchanged. A nonzero defconLevel
 * first routes through the dungeon manager's following-enemy spawn, then through the
 * spawnDefconEnemies coroutine, which holds back turns and the symbol until it ends. performTurn
 * highlights or dims the connector lines depending on whether the player stands here, and
 * OnDisable/OnEnable carry the animator state across deactivation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonComputerNode : ComputerNode {
    /// <summary>
    /// Pause in seconds between each enemy spawned by spawnDefconEnemies.
    /// </summary>
    public float defconWaitTime = 0.5f;
    public Color highlightedLineColor;
    public Color normalLineColor;
    protected Material _highlightedLineMaterial;
    protected Material _normalLineMaterial;
    public GameObject dataTransferPrefab;
    public GameObject smilingFacePrefab;
    public float screenFadeSpeed = 2.0f;
    public NodeSymbols oneSymbol;
    public NodeSymbols twoSymbol;
    public NodeSymbols threeSymbol;
    public NodeSymbols fourSymbol;
    public NodeSymbols fiveSymbol;
    public NodeSymbols sixSymbol;
    public NodeSymbols sevenSymbol;
    public NodeSymbols eightSymbol;
    public NodeSymbols zeroSymbol;
    /// <summary>
    /// Symbol object chosen by numToSymbol for the latest neighbour count. It is null before the
    /// first activation and for counts outside 0..8.
    /// </summary>
    protected NodeSymbols _currentSymbol;
    public Sprite nothingIcon;
    public Sprite hasSomethingScreenSprite;
    public Sprite siphonedScreenSprite;
    public Sprite defconScreenSprite;
    public Sprite occupiedScreenSprite;
    public Color alertTextColor;
    public GameObject defconSprite;
    /// <summary>
    /// Neighbour count from the previous updateDistText pass, compared with the new count to decide
    /// whether the layout can be left alone.
    /// </summary>
    protected int _lastNeighboringItems;
    /// <summary>
    /// Reused sets, cleared rather than reallocated. They hold the intersection of the symbol
    /// sprites of all activated neighbours, built in highlightNeighbors.
    /// </summary>
    protected HashSet<Sprite> _sharedNeighborSprites = new HashSet<Sprite>();
    protected HashSet<Sprite> _neighborNodeSprites = new HashSet<Sprite>();
    protected bool _activated;
    /// <summary>
    /// Number of enemies to spawn when this node activates. spawnDefconEnemies zeroes it at once,
    /// so the spawn can start only once per nonzero value.
    /// </summary>
    public int defconLevel;
    public GameObject defconEnemyPrefab;
    public GameObject zapPrefab;
    public AudioClip spawnSound;
    public AudioClip alertSound;
    /// <summary>
    /// True while spawnDefconEnemies is running. It blocks isTurnReady, shows defconSprite and cuts
    /// updateDistText short.
    /// </summary>
    protected bool _spawningDefcon;
    /// <summary>
    /// Child renderers of the current symbol in shuffled order. Index i receives the icon of the
    /// i-th qualifying neighbour in allNeighbors order.
    /// </summary>
    SpriteRenderer[] _symbolSprites;
    /// <summary>
    /// Guards highlightNeighbors and dehighlightNeighbors so the line swaps and screen shakes
    /// happen once per highlight, and dehighlight only undoes a real highlight.
    /// </summary>
    protected bool _neighborsHighlighted;

    /// <summary>
    /// Set each frame by updateScreenSorting to match whether the screen renderer is enabled.
    /// </summary>
    protected bool _screenOccupied;

    public NodeSymbols currentSymbol {
        get {
            return _currentSymbol;
        }
    }
    public Animator screenAnim;
    protected Animator _anim;
    public Animator selectedSpriteAnim;
    protected string _highlightAnim = "NodeHover";
    protected string _normalAnim = "NodeIdle";
    /// <summary>
    /// When true, the next updateDistText call only clears this flag and returns, so activation is
    /// put off by one call.
    /// </summary>
    protected bool _waitOneFrameToActivate;
    public bool waitOneFrameToActivate {
        get {
            return _waitOneFrameToActivate;
        }
        set {
            _waitOneFrameToActivate = value;
        }
    }
    public PersistentFlashSprite neighborFlash;
    protected bool _revealedExit;
    /// <summary>
    /// True only once the Explored bool is set and the base layer has left every turning or
    /// unexplored state listed, meaning the turn animation has finished.
    /// </summary>
    public bool nodeIsTurnedForward {
        get {
            return ( _anim.GetBool( "Explored" ) && !_anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeTurning" ) && !_anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeUnexplored" ) && !_anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeUnexploredHover" ) && !_anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeUnexploredFinishHover" ) && !_anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeUnexploredSingleShake" ) );
        }
    }
    /// <summary>
    /// True while the base layer is in one of the resting, glitch or turning states listed. Any
    /// other state, such as a hover or shake, counts as dipping.
    /// </summary>
    public bool nodeIsNotDipping {
        get {
            return ( _anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeIdle" ) || _anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeGlitchToEmpty" ) || _anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeGlitchToDug" ) || _anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeEmpty" ) || _anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeDug" ) || _anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeTurning" ) );
        }
    }
    #region Screen animations
    /// <summary>
    /// Animator snapshots captured in OnDisable and replayed in OnEnable; the flag below tells
    /// OnEnable whether a snapshot exists.
    /// </summary>
    protected AnimatorStateInfo _animStateInfo;
    protected AnimatorStateInfo _selectedSpriteStateInfo;
    protected AnimatorStateInfo _screenStateInfo;

    //saved info
    protected bool _savedAnimState;
    protected bool _explored;
    protected bool _empty;
    protected bool _hover;
    public void changeHighlightAnims(string normalAnim, string hoverAnim) {
        _normalAnim = normalAnim;
        _highlightAnim = hoverAnim;
    }
    /// <summary>
    /// Also clears any pending SingleShake trigger on both animators, so a shake queued before the
    /// hover ended does not fire later.
    /// </summary>
    public override void deHighlight() {
        _highlighted = false;
        _anim.SetBool( "Hover", false );
        selectedSpriteAnim.SetBool( "Hover", false );
        _anim.ResetTrigger( "SingleShake" );
        selectedSpriteAnim.ResetTrigger( "SingleShake" );
    }
    /// <summary>
    /// Forces the node to the explored, non-empty look. The flag also keeps the screen sprite
    /// enabled in updateScreenSorting.
    /// </summary>
    public void justRevealedExit() {
        _anim.SetBool( "Empty", false );
        _anim.SetBool( "Explored", true );
        _revealedExit = true;
    }
    public override void highlight() {
        _highlighted = true;
        _anim.SetBool( "Hover", true );
        selectedSpriteAnim.SetBool( "Hover", true );
    }
    public override void activateBorder() {
        selectedSpriteAnim.renderer.enabled = true;
    }
    public override void deactivateBorder() {
        selectedSpriteAnim.renderer.enabled = false;
    }
    /// <summary>
    /// Shakes only when not hovering, so a hovered node keeps its hover animation. Both animators
    /// get the trigger so the border moves with the node.
    /// </summary>
    public virtual void singleShake() {
        if( !_anim.GetBool( "Hover" ) ) {
            _anim.SetTrigger( "SingleShake" );
            selectedSpriteAnim.SetTrigger( "SingleShake" );
        }
    }
    public bool isPlayingAnim( string animName ) {
        return _anim.GetCurrentAnimatorStateInfo( 0 ).IsName( animName );
    }
    /// <summary>
    /// Swaps the shared palette material, which changes what the node renders; paletteIndex must be
    /// a valid index into nodePaletteMaterials.
    /// </summary>
    public void changePalette( int paletteIndex ) {
        _spriteRender.sharedMaterial = PersistentHubManager.instance.nodePaletteMaterials[paletteIndex];
    }
    #endregion
    /// <summary>
    /// All materials are taken from the hub manager at the level's palette index. Each connector
    /// line starts on the normal line material with a white tint, the state dehighlightNeighbors
    /// returns them to.
    /// </summary>
    public override void Start() {
        base.Start();
        _spriteRender.sharedMaterial = PersistentHubManager.instance.nodePaletteMaterials[PersistentHubManager.instance.levelPaletteIndex];
        _normalLineMaterial = PersistentHubManager.instance.nodeNormalLineMaterials[PersistentHubManager.instance.levelPaletteIndex];
        _highlightedLineMaterial = PersistentHubManager.instance.nodeAnimLineMaterials[PersistentHubManager.instance.levelPaletteIndex];
        upLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
        upLine.GetComponent<SpriteRenderer>().color = Color.white;
        upRightLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
        upRightLine.GetComponent<SpriteRenderer>().color = Color.white;
        rightLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
        rightLine.GetComponent<SpriteRenderer>().color = Color.white;
        downRightLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
        downRightLine.GetComponent<SpriteRenderer>().color = Color.white;
        downLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
        downLine.GetComponent<SpriteRenderer>().color = Color.white;
        downLeftLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
        downLeftLine.GetComponent<SpriteRenderer>().color = Color.white;
        leftLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
        leftLine.GetComponent<SpriteRenderer>().color = Color.white;
        upLeftLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
        upLeftLine.GetComponent<SpriteRenderer>().color = Color.white;

        defconSprite.renderer.sharedMaterial = PersistentHubManager.instance.pixelSnapSpriteMaterial;
        screenSprite.GetComponent<SpriteRenderer>().sharedMaterial = PersistentHubManager.instance.nodeScreenMaterials[PersistentHubManager.instance.levelPaletteIndex];
        // Cached here; playAnim fetches it itself if called before Start.
        _anim = GetComponent<Animator>();
        // An Animator on the screen would drive its sprite and position. It is removed, and the
        // screen is put back to the default sprite at a fixed local offset of z -0.15.
        if( screenSprite.GetComponent<Animator>() != null ) {
            Destroy( screenSprite.GetComponent<Animator>() );
            //reset position to original upon undiscovery
            screenSprite.GetComponent<SpriteRenderer>().sprite = DungeonGridManager.dungInstance.nodeScreenDefaultSprite;
            screenSprite.transform.localPosition = new Vector3( 0f, 0, -0.15f );
        }
    }
    public void playAnim( string animName ) {
        if( _anim == null ) {
            _anim = GetComponent<Animator>();
        }
        _anim.Play( animName );
    }
    //highlight connected neighbors
    public virtual void highlightNeighbors() {
        //paint symbols
        if( GridManager.instance.getBuried( _gridPos ) != null ) {
            // Rebuilt from scratch on each call. The first qualifying neighbour seeds the set, and
            // each later one narrows it by intersection. Example: {A,B} then {B,C} leaves {B}.
            _sharedNeighborSprites.Clear();
            foreach( Vector2 p in allNeighbors() ) {
                DungeonComputerNode node = GridManager.instance.currentNode( p ) as DungeonComputerNode;
                if( node == null ) {
                    continue;
                }
                if( !node.nodeActivated() ) {
                    continue;
                }
                if( node.currentSymbol == null ) {
                    continue;
                }
                if( _sharedNeighborSprites.Count == 0 ) {
                    //grab all sprites, and add them!
                    foreach( SpriteRenderer sr in node.currentSymbol.GetComponentsInChildren<SpriteRenderer>() ) {
                        _sharedNeighborSprites.Add( sr.sprite );
                    }
                }
                else {
                    //remove any sprites that don't match!
                    _neighborNodeSprites.Clear();
                    foreach( SpriteRenderer sr in node.currentSymbol.GetComponentsInChildren<SpriteRenderer>() ) {
                        _neighborNodeSprites.Add( sr.sprite );
                    }
                    // An empty intersection stays empty, but later neighbours then reseed it
                    // because of the Count == 0 branch above. The result therefore depends on
                    // allNeighbors order.
                    _sharedNeighborSprites.IntersectWith( _neighborNodeSprites );
                }
            }
            //now set all node symbols (self and neighbors) that have one of the shared sprites to be pulsing
            foreach( Vector2 p in allNeighbors() ) {
                DungeonComputerNode node = GridManager.instance.currentNode( p ) as DungeonComputerNode;
                if( node == null ) {
                    continue;
                }
                if( !node.nodeActivated() ) {
                    continue;
                }
                if( node.currentSymbol == null ) {
                    continue;
                }
                foreach( SpriteRenderer sr in node.currentSymbol.GetComponentsInChildren<SpriteRenderer>() ) {
                    if( _sharedNeighborSprites.Contains( sr.sprite ) ) {
                        sr.GetComponent<NodeSymbol>().pulsing = true;
                    }
                }
            }
        }
        // The symbol pulsing above repeats on every call; only the shakes and line changes below
        // are limited to once per highlight.
        if( _neighborsHighlighted ) {
            return;
        }
        //shake all neigbhor's screens
        if( !_neighborsHighlighted ) {
            foreach( Vector2 p in allNeighbors() ) {
                DungeonComputerNode node = GridManager.instance.currentNode( p ) as DungeonComputerNode;
                if( node != null ) {
                    node.singleShake();
                }
            }
        }
        _neighborsHighlighted = true;
        // For each direction with an existing neighbour node, this node's line takes the animated
        // material, moves to local z 0.1 and plays its connector clip. The neighbour's matching
        // opposite line is hidden so the two do not draw over each other.
        foreach( GridPiece.Dir d in GridPiece.allDirs ) {
            Vector2 p = GridPiece.pointFromDir( _gridPos, d );
            if( GridManager.instance.inGrid( p ) && isNeighboringPos( p ) ) {
                //line enabled
                ComputerNode node = GridManager.instance.currentNode( p );
                if( node != null ) {
                    switch( d ) {
                        case GridPiece.Dir.UP:
                            upLine.GetComponent<SpriteRenderer>().sharedMaterial = _highlightedLineMaterial;
                            upLine.transform.localPosition = new Vector3(upLine.transform.localPosition.x, upLine.transform.localPosition.y, 0.1f);
                            upLine.GetComponent<Animator>().Play("NodeConnectorVertical");
                            node.downLine.renderer.enabled = false;
                            break;
                        case GridPiece.Dir.UPRIGHT:
                            upRightLine.GetComponent<SpriteRenderer>().sharedMaterial = _highlightedLineMaterial;
                            upRightLine.transform.localPosition = new Vector3(upRightLine.transform.localPosition.x, upRightLine.transform.localPosition.y, 0.1f);
                            upRightLine.GetComponent<Animator>().Play("NodeConnectorUpRight");
                            node.downLeftLine.renderer.enabled = false;
                            break;
                        case GridPiece.Dir.RIGHT:
                            rightLine.GetComponent<SpriteRenderer>().sharedMaterial = _highlightedLineMaterial;
                            rightLine.transform.localPosition = new Vector3(rightLine.transform.localPosition.x, rightLine.transform.localPosition.y, 0.1f);
                            rightLine.GetComponent<Animator>().Play("NodeConnectionHorizontal");
                            node.leftLine.renderer.enabled = false;
                            break;
                        case GridPiece.Dir.DOWNRIGHT:
                            downRightLine.GetComponent<SpriteRenderer>().sharedMaterial = _highlightedLineMaterial;
                            downRightLine.transform.localPosition = new Vector3(downRightLine.transform.localPosition.x, downRightLine.transform.localPosition.y, 0.1f);
                            // Down-right shares the up-left clip and down-left shares the up-right
                            // one, since each diagonal pair lies on the same axis.
                            downRightLine.GetComponent<Animator>().Play("NodeConnectorUpLeft");
                            node.upLeftLine.renderer.enabled = false;
                            break;
                        case GridPiece.Dir.DOWN:
                            downLine.GetComponent<SpriteRenderer>().sharedMaterial = _highlightedLineMaterial;
                            downLine.transform.localPosition = new Vector3(downLine.transform.localPosition.x, downLine.transform.localPosition.y, 0.1f);
                            downLine.GetComponent<Animator>().Play("NodeConnectorVertical");
                            node.upLine.renderer.enabled = false;
                            break;
                        case GridPiece.Dir.DOWNLEFT:
                            downLeftLine.GetComponent<SpriteRenderer>().sharedMaterial = _highlightedLineMaterial;
                            downLeftLine.transform.localPosition = new Vector3(downLeftLine.transform.localPosition.x, downLeftLine.transform.localPosition.y, 0.1f);
                            downLeftLine.GetComponent<Animator>().Play("NodeConnectorUpRight");
                            node.upRightLine.renderer.enabled = false;
                            break;
                        case GridPiece.Dir.LEFT:
                            leftLine.GetComponent<SpriteRenderer>().sharedMaterial = _highlightedLineMaterial;
                            leftLine.transform.localPosition = new Vector3(leftLine.transform.localPosition.x, leftLine.transform.localPosition.y, 0.1f);
                            leftLine.GetComponent<Animator>().Play("NodeConnectionHorizontal");
                            node.rightLine.renderer.enabled = false;
                            break;
                        case GridPiece.Dir.UPLEFT:
                            upLeftLine.GetComponent<SpriteRenderer>().sharedMaterial = _highlightedLineMaterial;
                            upLeftLine.transform.localPosition = new Vector3(upLeftLine.transform.localPosition.x, upLeftLine.transform.localPosition.y, 0.1f);
                            upLeftLine.GetComponent<Animator>().Play("NodeConnectorUpLeft");
                            node.downRightLine.renderer.enabled = false;
                            break;
                    }
                }
            }
        }
    }
    //dehighlight connected neighbors
    public virtual void dehighlightNeighbors() {
        if( !_neighborsHighlighted ) {
            return;
        }
        _neighborsHighlighted = false;
        foreach( GridPiece.Dir d in GridPiece.allDirs ) {
            Vector2 p = GridPiece.pointFromDir( _gridPos, d );
            if( GridManager.instance.inGrid( p ) && isNeighboringPos( p ) ) {
                //line enabled
                ComputerNode node = GridManager.instance.currentNode( p );
                if( node != null ) {
                    switch( d ) {
                        case GridPiece.Dir.UP:
                            upLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
                            upLine.transform.localPosition = new Vector3(upLine.transform.localPosition.x, upLine.transform.localPosition.y, 0.3f);
                            upLine.GetComponent<Animator>().Play("NodeConnectorVerticalIdle");
                            node.downLine.renderer.enabled = true;
                            break;
                        case GridPiece.Dir.UPRIGHT:
                            upRightLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
                            upRightLine.transform.localPosition = new Vector3(upRightLine.transform.localPosition.x, upRightLine.transform.localPosition.y, 0.3f);
                            upRightLine.GetComponent<Animator>().Play("NodeConnectorUpRightIdle");
                            node.downLeftLine.renderer.enabled = true;
                            break;
                        case GridPiece.Dir.RIGHT:
                            rightLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
                            rightLine.transform.localPosition = new Vector3(rightLine.transform.localPosition.x, rightLine.transform.localPosition.y, 0.3f);
                            rightLine.GetComponent<Animator>().Play("NodeConnectionHorizontalIdle");
                            node.leftLine.renderer.enabled = true;
                            break;
                        case GridPiece.Dir.DOWNRIGHT:
                            downRightLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
                            downRightLine.transform.localPosition = new Vector3(downRightLine.transform.localPosition.x, downRightLine.transform.localPosition.y, 0.3f);
                            downRightLine.GetComponent<Animator>().Play("NodeConnectorUpLeftIdle");
                            node.upLeftLine.renderer.enabled = true;
                            break;
                        case GridPiece.Dir.DOWN:
                            downLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
                            downLine.transform.localPosition = new Vector3(downLine.transform.localPosition.x, downLine.transform.localPosition.y, 0.3f);
                            downLine.GetComponent<Animator>().Play("NodeConnectorVerticalIdle");
                            node.upLine.renderer.enabled = true;
                            break;
                        case GridPiece.Dir.DOWNLEFT:
                            downLeftLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
                            downLeftLine.transform.localPosition = new Vector3(downLeftLine.transform.localPosition.x, downLeftLine.transform.localPosition.y, 0.3f);
                            downLeftLine.GetComponent<Animator>().Play("NodeConnectorUpRightIdle");
                            node.upRightLine.renderer.enabled = true;
                            break;
                        case GridPiece.Dir.LEFT:
                            leftLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
                            leftLine.transform.localPosition = new Vector3(leftLine.transform.localPosition.x, leftLine.transform.localPosition.y, 0.3f);
                            leftLine.GetComponent<Animator>().Play("NodeConnectionHorizontalIdle");
                            node.rightLine.renderer.enabled = true;
                            break;
                        case GridPiece.Dir.UPLEFT:
                            upLeftLine.GetComponent<SpriteRenderer>().sharedMaterial = _normalLineMaterial;
                            upLeftLine.transform.localPosition = new Vector3(upLeftLine.transform.localPosition.x, upLeftLine.transform.localPosition.y, 0.3f);
                            upLeftLine.GetComponent<Animator>().Play("NodeConnectorUpLeftIdle");
                            node.downRightLine.renderer.enabled = true;
                            break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// A turn is not ready while defcon enemies are still being spawned.
    /// </summary>
    public override bool isTurnReady() {
        return base.isTurnReady() && !_spawningDefcon;
    }
    public override bool nodeActivated() {
        return _activated;
    }
    /// <summary>
    /// Activates the node on its first call. Once _activated is set, Update calls this every frame,
    /// so the later checks return early when nothing has changed.
    /// </summary>
    public override void updateDistText() {
        //prevent first run
        if( _waitOneFrameToActivate ) {
            _waitOneFrameToActivate = false;
            return;
        }
        // With pending defcon and no following enemies yet, this call only starts those and leaves
        // the node inactive. A later call then reaches the coroutine.
        if( defconLevel > 0 && !DungeonGridManager.dungInstance.haveSpawnedFollowingEnemies ) {
            DungeonGridManager.dungInstance.startSpawningFollowingEnemies();
            return;
        }
        else if( defconLevel > 0 ) {
            // StartCoroutine runs spawnDefconEnemies up to its first yield at once, so
            // _spawningDefcon is already true when the check below runs.
            StartCoroutine( spawnDefconEnemies() );
        }
        // Sent only on the first activation: one data-transfer object per neighbour, which calls
        // midTransfer when its tween ends.
        if( !_activated ) {
            foreach( Vector2 p in allNeighbors() ) {
                GameObject dataObj = Instantiate( dataTransferPrefab ) as GameObject;
                dataObj.transform.parent = GridManager.instance.transform;
                dataObj.transform.localScale = Vector3.one * 0.5f;
                Vector2 boardOrigin = new Vector2( x, y );
                // Target point lies 3.4 units from this node toward the neighbour. Example: a
                // neighbour straight right gives (x+3.4, y); a diagonal one gives about (x+2.40,
                // y+2.40).
                Vector2 neighborPos = boardOrigin + ( (Vector2)GridManager.instance.toActualCoord( p ) - boardOrigin ).normalized * 3.4f;
                dataObj.transform.localPosition = new Vector3( x, y, z + 0.05f );
                iTween.MoveTo( dataObj, iTween.Hash( new object[] {
                "islocal", true,
                "x", neighborPos.x,
                "y", neighborPos.y,
                "time", 0.5f,
                "oncompletetarget", dataObj,
                "oncomplete", "midTransfer",
                "easetype", iTween.EaseType.easeInSine
            } ) );
            }
        }
        // Captured before _activated is set so the early-return check below can still tell the
        // first pass apart.
        bool firstActivation = !_activated;
        _activated = true;
        // The node counts as activated, but the symbol and icons wait until the coroutine clears
        // the flag.
        if( _spawningDefcon ) {
            return;
        }
        // Counts neighbours with a buried piece or a virus that is not visible. Example: two
        // buried pieces and one hidden virus give 3, which maps to threeSymbol.
        int numNeighboringItems = 0;
        foreach( Vector2 p in allNeighbors() ) {
            if( GridManager.instance.getBuried( p ) != null || ( GridManager.instance.getVirus( p ) != null && !GridManager.instance.getVirus( p ).isVisible ) ) {
                numNeighboringItems++;
            }
        }
        NodeSymbols newSymbol = numToSymbol( numNeighboringItems );
        // An unchanged count is taken as a sign the layout may still be right. The checks below
        // can overturn that.
        bool isAnimState = ( _lastNeighboringItems == numNeighboringItems );
        _lastNeighboringItems = numNeighboringItems;
        // Turns off the old symbol's sprites when the count changes. The new one is switched on
        // just after.
        if( _currentSymbol != newSymbol && _currentSymbol != null ) {
            _currentSymbol.deactivateSymbols();
        }
        _currentSymbol = newSymbol;
        if( _currentSymbol != null ) {
            //check if we're at an animstate or if we're getting a new number.
            if( !_currentSymbol.isActive() ) {
                isAnimState = false;
            }
            _currentSymbol.activateSymbols();
        }
        //tally up viruses, then check if we already have a match up (if so, we don't want to reset our animation.)
        if( isAnimState ) {
            int cnt = 0;
            foreach( Vector2 p in allNeighbors() ) {
                Sprite iconSprite = null;
                Virus virus = GridManager.instance.getVirus( p );
                BuriedPiece buried = GridManager.instance.getBuried( p );
                if( virus != null && !virus.isVisible && virus.alive && !GridManager.instance.currentNode( p ).siphoned ) {
                    iconSprite = virus.iconSprite;
                }
                else if( buried != null && buried.alive ) {
                    iconSprite = buried.iconSprite;
                }
                if( iconSprite != null ) {
                    if( _symbolSprites[cnt].sprite != iconSprite ) {
                        isAnimState = false;
                        break;
                    }
                    cnt++;
                }
            }
        }
        //don't reset if we have figured out we're in an animstate!
        if( isAnimState && !firstActivation ) {
            return;
        }
        // The smiling face appears 0.3125 seconds later, and again after every relayout.
        Invoke( "activateFace", 0.3125f );
        if( GridManager.instance.getBuried( _gridPos ) != null ) {
            _anim.SetBool( "Empty", false );
        }
        else {
            _anim.SetBool( "Empty", true );
        }
        _anim.SetBool( "Explored", true );
        //shuffle symbol sprites
        _symbolSprites = _currentSymbol.GetComponentsInChildren<SpriteRenderer>();
        GlobalFuncs.shuffle<SpriteRenderer>( _symbolSprites );
        {
            // Fills renderers in neighbour order with each alive hidden virus on an unsiphoned
            // node, else each alive buried piece. Renderers beyond the filled count keep their
            // current sprite.
            int i = 0;
            foreach( Vector2 p in allNeighbors() ) {
                Virus virus = GridManager.instance.getVirus( p );
                BuriedPiece buried = GridManager.instance.getBuried( p );
                if( virus != null && !virus.isVisible && virus.alive && !GridManager.instance.currentNode( p ).siphoned ) {
                    _symbolSprites[i].sprite = virus.iconSprite;
                    i++;
                }
                else if( buried != null && buried.alive ) {
                    _symbolSprites[i].sprite = buried.iconSprite;
                    i++;
                }
            }
        }
    }
    /// <summary>
    /// Spawned under the grid at a fixed offset from the node's centre, with z 0.05 less than the
    /// screen sprite's.
    /// </summary>
    public void activateFace() {
        GameObject faceObj = Instantiate( smilingFacePrefab ) as GameObject;
        faceObj.transform.parent = GridManager.instance.transform;
        faceObj.transform.localScale = Vector3.one;
        faceObj.transform.localPosition = new Vector3( x - 0.28125f, y + 0.40625f, screenSprite.transform.localPosition.z - 0.05f );
    }
    /// <summary>
    /// Zeroes defconLevel first so no later updateDistText call starts a second run. The text then
    /// turns alert-coloured and the coroutine waits for the grid's run state.
    /// </summary>
    protected virtual IEnumerator spawnDefconEnemies() {
        _spawningDefcon = true;
        int oldDefconLevel = defconLevel;
        defconLevel = 0;
        distText.color = alertTextColor;
        distText.Commit();
        yield return new WaitForEndOfFrame();
        while( GridManager.instance.currentState != GridManager.GameState.RUN_STATE ) {
            yield return 0;
        }
        // After the flash and alert sound, one aggressive enemy spawns on each of oldDefconLevel
        // random cells. Eligible cells have a node and are not the player's.
        DungeonGridManager.dungInstance.flash( 0.4f );
        GlobalAudio.instance.audio.PlayOneShot( alertSound );
        yield return new WaitForSeconds( 0.4f );
        //create defcon tiles
        List<Vector2> availablePoints = new List<Vector2>();
        for( int x = 0; x < GridManager.instance.gridWidth; x++ ) {
            for( int y = 0; y < GridManager.instance.gridHeight; y++ ) {
                Vector2 point = new Vector2( x, y );
                if( point == GridManager.instance.player.gridPos || GridManager.instance.currentNode( point ) == null ) {
                    continue;
                }
                availablePoints.Add( point );
            }
        }
        GlobalFuncs.shuffle<Vector2>( availablePoints );
        // Needs at least oldDefconLevel eligible cells or the index runs past the list. Example:
        // level 3 with a 0.5 second wait spawns three enemies, one every half second.
        for( int i = 0; i < oldDefconLevel; i++ ) {
            Vector2 point = availablePoints[i];
            Vector2 actualPos = GridManager.instance.toActualCoord( point );
            GameObject enemyObj = Instantiate( GridManager.instance.mission.aggresiveEnemyPrefab ) as GameObject;
            enemyObj.transform.parent = GridManager.instance.transform;
            enemyObj.transform.localScale = Vector3.one;
            GridPiece piece = enemyObj.GetComponent<GridPiece>();
            piece.x = actualPos.x;
            piece.y = actualPos.y;
            piece.initType();
            // The zap effect appears one world unit below each new enemy.
            Instantiate( zapPrefab, enemyObj.transform.position - Vector3.up, Quaternion.identity );
            GlobalAudio.instance.audio.PlayOneShot( spawnSound );
            yield return new WaitForSeconds( defconWaitTime );
        }
        _spawningDefcon = false;
    }
    /// <summary>
    /// Maps a count from 0 to 8 to the matching symbol field. Any other count returns null.
    /// </summary>
    protected NodeSymbols numToSymbol( int num ) {
        switch( num ) {
            case 0: {
                    return zeroSymbol;
                }
            case 1: {
                    return oneSymbol;
                }
            case 2: {
                    return twoSymbol;
                }
            case 3: {
                    return threeSymbol;
                }
            case 4: {
                    return fourSymbol;
                }
            case 5: {
                    return fiveSymbol;
                }
            case 6: {
                    return sixSymbol;
                }
            case 7: {
                    return sevenSymbol;
                }
            case 8: {
                    return eightSymbol;
                }
        }
        return null;
    }
    /// <summary>
    /// updateDistText runs every frame only after activation; the first activating call has to come
    /// from elsewhere.
    /// </summary>
    public override void Update() {
        base.Update();
        if( _activated ) {
            updateDistText();
        }

        updateScreenSorting();

    }
    /// <summary>
    /// Falls back to a child SpriteRenderer if none is set yet. It also sets the defcon marker and
    /// screen visibility every frame.
    /// </summary>
    protected void updateScreenSorting() {
        if( _spriteRender == null ) {
            _spriteRender = transform.GetComponentInChildren<SpriteRenderer>();
            if( _spriteRender != null ) {
                _spriteIsChild = true;
            }
        }
        // The defcon marker shows while enemies are pending on an unactivated node or while they
        // are spawning.
        if( ( defconLevel > 0 && !_activated ) || _spawningDefcon ) {
            defconSprite.SetActive( true );
        }
        else {
            defconSprite.SetActive( false );
        }
        GridPiece bp = GridManager.instance.getBuried( _gridPos );
        // The screen shows once the exit is revealed, a visible buried piece lies here, or the
        // node is in its dug state.
        if( _revealedExit || ( bp != null && bp.isVisible ) || _anim.GetCurrentAnimatorStateInfo( 0 ).IsName( "NodeDug" ) ) {
            screenSprite.GetComponent<SpriteRenderer>().enabled = true;
            _screenOccupied = true;
        }
        else {
            screenSprite.GetComponent<SpriteRenderer>().enabled = false;
            _screenOccupied = false;
        }
    }
    /// <summary>
    /// LateUpdate runs after every Update, so the flash stays on only in frames where something
    /// sets it again before this point.
    /// </summary>
    void LateUpdate() {
        if( neighborFlash != null ) {
            neighborFlash.flashing = false;
        }
    }
    /// <summary>
    /// A player counts only if it is on this cell, has the turn and is not ending it on the next
    /// sync. In that case the neighbours are highlighted; otherwise they are dimmed.
    /// </summary>
    public override void performTurn() {
        base.performTurn();
        //dehighlight node if we're ending turn on this space or if we're not highlighted
        bool isOurTurn = false;
        foreach( GridPiece p in GridManager.instance.currentGridInhabitants( _gridPos ) ) {
            if( p.hasType( GridPiece.PLAYER_TYPE ) && p.isOurTurn && !( p as Player ).endTurnNextSync ) {
                isOurTurn = true;
                break;
            }
        }
        if( isOurTurn ) {
            highlightNeighbors();
        }
        else {
            dehighlightNeighbors();
        }

        // The Empty and Explored bools are synced with the buried piece under this node after each
        // turn.
        BuriedPiece buried = GridManager.instance.getBuried( _gridPos );
        _anim.SetBool( "Empty", buried == null );
        if( buried != null && buried.visible ) {
            _anim.SetBool( "Explored", true );
        }
    }
    public override void deactivateDistText() {
    }
    /// <summary>
    /// Saves the animator's parameters and current state hashes. OnEnable needs them to put the
    /// node back as it was when re-enabled.
    /// </summary>
    void OnDisable() {
        _animStateInfo = _anim.GetCurrentAnimatorStateInfo( 0 );
        _selectedSpriteStateInfo = selectedSpriteAnim.GetCurrentAnimatorStateInfo( 0 );
        _explored = _anim.GetBool( "Explored" );
        _empty = _anim.GetBool( "Empty" );
        _hover = _anim.GetBool( "Hover" );
        _savedAnimState = true;
    }
    void OnEnable() {
        // The flag skips the first OnEnable, which runs before Start caches _anim and before
        // anything has been saved.
        if( _savedAnimState ) {
            _anim.SetBool( "Explored", _explored );
            _anim.SetBool( "Empty", _empty );
            _anim.SetBool( "Hover", _hover );
            _anim.Play( _animStateInfo.nameHash );
            selectedSpriteAnim.SetBool( "Hover", _hover );
            selectedSpriteAnim.Play( _selectedSpriteStateInfo.nameHash );
            // Line clips are replayed only on sides with exits, and only while the neighbours are
            // highlighted. Materials and positions set by highlightNeighbors are left as they are.
            if( _neighborsHighlighted ) {
                if( upExit ) {
                    upLine.GetComponent<Animator>().Play( "NodeConnectorVertical" );
                }
                if( upRightExit ) {
                    upRightLine.GetComponent<Animator>().Play( "NodeConnectorUpRight" );
                }
                if( rightExit ) {
                    rightLine.GetComponent<Animator>().Play( "NodeConnectionHorizontal" );
                }
                if( downRightExit ) {
                    downRightLine.GetComponent<Animator>().Play( "NodeConnectorUpLeft" );
                }
                if( downExit ) {
                    downLine.GetComponent<Animator>().Play( "NodeConnectorVertical" );
                }
                if( downLeftExit ) {
                    downLeftLine.GetComponent<Animator>().Play( "NodeConnectorUpRight" );
                }
                if( leftExit ) {
                    leftLine.GetComponent<Animator>().Play( "NodeConnectionHorizontal" );
                }
                if( upLeftExit ) {
                    upLeftLine.GetComponent<Animator>().Play( "NodeConnectorUpLeft" );
                }
            }
        }
    }
}

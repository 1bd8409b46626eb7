/*
 * Fades a sprite's alpha along a sine curve and can add a "Maybe Here" text child, which appears
 * only until the battleComplete tutorial is seen. In autoDestruct mode it pulses once and destroys
 * itself after duration seconds. Otherwise it rises to maxAlpha and holds there. beginDestruct
 * makes it fall back to zero, and it is then destroyed.
 */
using UnityEngine;

public class TileFlash : MonoBehaviour {
  protected float _startTime;
  protected float _omega;
  protected bool _destructing;
  protected float _currentT;
  public float duration = 0.5f;
  public float maxAlpha = 0.8f;
  public bool autoDestruct = true;

  public bool useText;
  public GameObject maybeHerePrefab;
  protected GameObject _maybeHereObj;
  protected string[] _maybeHerePhrases = new string[] {
    "Maybe\nHere"
  };
	
	void Start () {
    _startTime = Time.time;
    // One full sine period lasts duration. At 0.5 s, omega is about 12.57 rad/s, and auto mode
    // peaks at 0.125 s.
    _omega = 2*Mathf.PI / duration;
    if(useText && !PersistentHubManager.instance.haveSeenTutorial("battleComplete")) {
      _maybeHereObj = Instantiate(maybeHerePrefab) as GameObject;
      _maybeHereObj.transform.parent = transform;
      _maybeHereObj.transform.localScale = Vector3.one;
      _maybeHereObj.transform.localPosition = new Vector3(0, 0, -0.3f);
      // This local shadows the useText field.
      string useText = GlobalFuncs.getRandom(_maybeHerePhrases);
      foreach(tk2dTextMesh textMesh in _maybeHereObj.GetComponentsInChildren<tk2dTextMesh>()) {
        textMesh.text = useText;
        textMesh.Commit();
      }
      // With the text child present, both sprite and text fade up to full opacity.
      maxAlpha = 1;
    }
	}
	
	void Update () {
    if(autoDestruct) {
      float deltaT = Time.time - _startTime;
      float alpha = maxAlpha*Mathf.Sin(_omega*deltaT);
      // The second half of the period gives negative sine values. Clamping keeps the sprite
      // invisible for that half. At 0.5 s, alpha is 0 from 0.25 s until the destroy at 0.5 s.
      if(alpha < 0)
        alpha = 0;
      (renderer as SpriteRenderer).color = GlobalFuncs.alphaColor((renderer as SpriteRenderer).color, alpha);
      if(_maybeHereObj != null) {
        foreach(tk2dTextMesh textMesh in _maybeHereObj.GetComponentsInChildren<tk2dTextMesh>()) {
          textMesh.color = GlobalFuncs.alphaColor(textMesh.color, alpha);
          textMesh.Commit();
        }
      }
      if(deltaT >= duration) {
        Destroy(gameObject);
      }
    }
    else {
      if(!_destructing) {
        // Capping at π/2 holds the peak. The rise takes a quarter of duration, 0.125 s by default.
        _currentT += _omega*Time.deltaTime;
        if(_currentT >= Mathf.PI/2)
          _currentT = Mathf.PI/2;
        float alpha = maxAlpha*Mathf.Sin(_currentT);
        (renderer as SpriteRenderer).color = GlobalFuncs.alphaColor((renderer as SpriteRenderer).color, alpha);
        if(_maybeHereObj != null) {
          foreach(tk2dTextMesh textMesh in _maybeHereObj.GetComponentsInChildren<tk2dTextMesh>()) {
            textMesh.color = GlobalFuncs.alphaColor(textMesh.color, alpha);
            textMesh.Commit();
          }
        }
      }
      else {
        // Falling back from π/2 at the same rate also takes a quarter of duration.
        _currentT -= _omega*Time.deltaTime;
        if(_currentT <= 0) {
          Destroy(gameObject);
          // Destroy removes the object after the current frame, so alpha 0 is still applied once
          // before it goes.
          _currentT = 0;
        }
        float alpha = maxAlpha*Mathf.Sin(_currentT);
        (renderer as SpriteRenderer).color = GlobalFuncs.alphaColor((renderer as SpriteRenderer).color, alpha);
        if(_maybeHereObj != null) {
          foreach(tk2dTextMesh textMesh in _maybeHereObj.GetComponentsInChildren<tk2dTextMesh>()) {
            textMesh.color = GlobalFuncs.alphaColor(textMesh.color, alpha);
            textMesh.Commit();
          }
        }
      }
    }
	}

  public void beginDestruct() {
    _destructing = true;
  }
}

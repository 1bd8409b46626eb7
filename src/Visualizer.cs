/*
 * Spawns rows of randomly chosen falling tiles across the camera's width on a timer. On the first
 * Space press it runs a chain of camera glitches that shows the title, then the release date, then
 * the website text. Each step names the next one as a callback to GlitchCameraEffect or to Invoke,
 * so those method names fix the order of the chain.
 */
using UnityEngine;

public class Visualizer : MonoBehaviour {
	public const float tileSize = 12f;
	/// <summary>
	/// This is 14/16 of a second, 0.875; rows actually spawn every half of that, every 0.4375
	/// seconds.
	/// </summary>
	public const float timeToNewRow = 14f * 1 / 16f;

	public Sprite[] availableSprites;
	public GameObject fallingTilePrefab;

	protected float _newRowCounter;

	public GameObject titleText;
	public GameObject releaseDateText;
	public GameObject websiteText;

	public float newGlitchMin = 1f;
	public float newGlitchMax = 6f;

	protected float _newGlitchCounter;

	protected bool _doingGlitchSequence;

	// Use this for initialization
	void Start () {
		newRow();
		_newRowCounter = timeToNewRow / 2;
		_newGlitchCounter = Random.Range(newGlitchMin,newGlitchMax);
	}
	
	// Update is called once per frame
	void Update () {
		_newRowCounter -= Time.deltaTime;
		if (_newRowCounter <= 0f) {
			newRow();
			_newRowCounter = timeToNewRow / 2;
		}

		if (!_doingGlitchSequence && Input.GetKeyDown(KeyCode.Space)) {
			_doingGlitchSequence = true;
			Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.3f,gameObject,"waitForFirstGlitch");
		}
	}

	public void waitForFirstGlitch() {
		// Invoke finds the method by name, so renaming startFirstGlitch breaks the chain.
		Invoke ("startFirstGlitch",1f);
	}

	public void startFirstGlitch() {
		Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f,gameObject,"finishFirstGlitch");
	}

	public void finishFirstGlitch() {
		titleText.SetActive(true);
		Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.3f,gameObject,"waitForSecondGlitch");
	}

	public void waitForSecondGlitch() {
		Invoke ("startSecondGlitch",3f);
	}

	public void startSecondGlitch() {
		Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f,gameObject,"finishSecondGlitch");
	}

	public void finishSecondGlitch() {
		titleText.SetActive(false);
		releaseDateText.SetActive(true);
		Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.3f,gameObject,"waitForThirdGlitch");
	}

	public void waitForThirdGlitch() {
		Invoke ("startThirdGlitch",3f);
	}
	
	public void startThirdGlitch() {
		Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f,gameObject,"finishThirdGlitch");
	}
	
	public void finishThirdGlitch() {
		releaseDateText.SetActive(false);
		websiteText.SetActive(true);
		Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.3f);
	}


	public void finishGlitch() {
		titleText.SetActive(!titleText.activeSelf);
		Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.3f);
	}

	public void newRow() {
		float topMost = Camera.main.orthographicSize + 2.875f;
		// Columns start 5.75 units past each side edge and step by half a tile, 6 units, with the
		// row placed 2.875 above the top edge. With aspect 1.5 and size 10, x runs -20.75, -14.75
		// and so on up to 15.25, giving seven tiles.
		for (float i= -Camera.main.aspect*Camera.main.orthographicSize - 5.75f; i<Camera.main.aspect*Camera.main.orthographicSize + 5.75f; i+= tileSize / 2) {
			GameObject newTile = Object.Instantiate(fallingTilePrefab,new Vector3(i,topMost,0f),Quaternion.identity) as GameObject;
			(newTile.renderer as SpriteRenderer).sprite = availableSprites.getRandom();
		}
	}
}

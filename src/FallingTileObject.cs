/*
 * Drops a sprite at a fixed 13 units per second while fading its alpha at a rate chosen once in
 * Start, then destroys it when it is fully transparent or off screen.
 */
using UnityEngine;

public class FallingTileObject : MonoBehaviour {
	public const float fallSpeed = 13f;

	public float fadeMaxSpeed = 5f;
	public float fadeMinSpeed = 0.1f;
	protected float fadeSpeed;

	protected SpriteRenderer _spriteRender;

	// Use this for initialization
	void Start () {
		fadeSpeed = Random.Range(fadeMinSpeed,fadeMaxSpeed);
		_spriteRender = renderer as SpriteRenderer;
	}
	
	// Update is called once per frame
	void Update () {
		transform.position -= Vector3.up * fallSpeed * Time.deltaTime;
		float newAlpha = _spriteRender.color.a;
		newAlpha -= fadeSpeed * Time.deltaTime;
		// Clamping to zero lets the exact equality test below fire.
		if (newAlpha < 0f) { newAlpha =0f; }
		_spriteRender.color = _spriteRender.color.alphaColor(newAlpha);

		if ((transform.position.y < -Camera.main.orthographicSize-10f)||(newAlpha==0f)) {
			Object.Destroy (gameObject);
		}
	}
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Shows where a gain or cost goes: it waits delay seconds where it was put, then flies to target
/// over flyTime, speeding up on the way, sends targetFunction to the target on arrival and goes
/// away. A null or empty targetFunction sends nothing. With no target it rises riseDistance while
/// fading out over riseTime instead.
/// </summary>
public class FlySprite : MonoBehaviour {
	public float delay = 0.25f;
	public float flyTime = 0.5f;
	public float riseDistance = 1f;
	public float riseTime = 1f;
	
	public GameObject target;
	// The targets are the HUD counters, which pulse as the amount lands on them.
	public string targetFunction = "startPulse";
	
	protected float _startAlpha;
	
	/// <summary>
	/// Callers set the position, target and delay right after Instantiate, so the flight only
	/// starts here.
	/// </summary>
	void Start() {
		StartCoroutine(fly());
	}
	
	protected IEnumerator fly() {
		yield return new WaitForSeconds(delay);
		Vector3 startPos = transform.position;
		float t = 0f;
		if (target != null) {
			Vector3 targetPos = target.transform.position;
			while (t < flyTime) {
				yield return 0;
				t += Time.deltaTime;
				if (t > flyTime) t = flyTime;
				// The target is followed while it exists; its last place is kept if it goes away.
				if (target != null) {
					targetPos = target.transform.position;
				}
				// Squared progress starts slow and arrives fast; z stays on this object's layer.
				float progress = t / flyTime;
				Vector3 pos = Vector3.Lerp(startPos, targetPos, progress * progress);
				transform.position = new Vector3(pos.x, pos.y, startPos.z);
			}
			if (target != null && !string.IsNullOrEmpty(targetFunction)) {
				target.SendMessage(targetFunction);
			}
		} else {
			beginFade();
			while (t < riseTime) {
				yield return 0;
				t += Time.deltaTime;
				if (t > riseTime) t = riseTime;
				float progress = t / riseTime;
				transform.position = startPos + Vector3.up * (riseDistance * progress);
				fade(1f - progress);
			}
		}
		Destroy(gameObject);
	}
	
	protected virtual void beginFade() {
		_startAlpha = (renderer as SpriteRenderer).color.a;
	}
	
	/// <summary>
	/// Sets the alpha to the given share of the alpha it had when the fade began.
	/// </summary>
	protected virtual void fade(float amountLeft) {
		SpriteRenderer spriteRender = renderer as SpriteRenderer;
		spriteRender.color = GlobalFuncs.alphaColor(spriteRender.color, _startAlpha * amountLeft);
	}
}

/*
 * While flashing is set, the sprite's alpha follows a sine wave between 0 and 1 with the given
 * period. When flashing is cleared, alpha fades down to zero.
 */
using UnityEngine;

public class PersistentFlashSprite : MonoBehaviour {
	public float period=1f;
	public bool flashing;
	
	protected float _omega;
	protected float _t;
	
	private void Start() {
		_omega = 2f * Mathf.PI / period;
	}
	
	private void Update() {
        SpriteRenderer rend;
		if (flashing == true) {
			_t += Time.deltaTime;
			// At _t of 0 this gives 0.5, and it peaks a quarter period later.
			float alpha = (Mathf.Sin(_omega * _t) + 1f) / 2f;
			
			rend = renderer as SpriteRenderer;
			rend.color = GlobalFuncs.alphaColor(rend.color,alpha);
		}
		else {
			_t = 0f;
			float alpha = (renderer as SpriteRenderer).color.a;
			if(alpha > 0f) {
				// The fade reuses omega, so a period of 1 fades full alpha in about 0.16 seconds.
				alpha -= _omega * Time.deltaTime;
				if(alpha < 0f) alpha = 0f;
				
				rend = renderer as SpriteRenderer;
				rend.color = GlobalFuncs.alphaColor(rend.color,alpha);
			}
		}
	}
}

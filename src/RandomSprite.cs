/*
 * At Start, shows one sprite picked from spriteChoices on this renderer.
 */
using UnityEngine;

public class RandomSprite : MonoBehaviour {
	public Sprite[] spriteChoices;
	
	private void Start() {
		(renderer as SpriteRenderer).sprite = GlobalFuncs.getRandom<Sprite>(spriteChoices);
	}
}

/*
 * Picks a whole-number scale from how many 960 by 640 blocks fit the screen. Every listed camera
 * renders into a point-filtered texture sized up to powers of two, and this quad is scaled to show
 * that texture. The scale is shared with shaders as _ScreenScale and with other code through the
 * static fields.
 */
using UnityEngine;

public class RenderQuad : MonoBehaviour {
	public Camera[] renderCameras;
	public static float finalScaleFactor=1f;
	
	public static bool usingRenderTexture;
	public static float fakeScreenWidth;
	public static float fakeScreenHeight;
	
	private void Awake() {
		usingRenderTexture = true;
		float screenSpaceWidth=960f;
		float screenSpaceHeight=640f;
		
		float artScale=1f;
		
		// A 1920 by 1280 screen gives 2 and 2, so the scale is 2; anything under 960 by 640 is
		// clamped to 1.
		float screenWidth = Mathf.Floor(Screen.width / screenSpaceWidth);
		float screenHeight = Mathf.Floor(Screen.height / screenSpaceHeight);
		float scale = Mathf.Min(screenWidth,screenHeight);
		if(scale < 1f) scale = 1f;
		
		float worldWidth = Screen.width / scale;
		float worldHeight = Screen.height / scale;
		fakeScreenWidth = worldWidth;
		fakeScreenHeight = worldHeight;
		
		int renderWidth = closestPowerOfTwo(worldWidth);
		int renderHeight = closestPowerOfTwo(worldHeight);
		
		float finalWidth = (renderWidth * artScale) / 16f;
		float finalHeight = (renderHeight * artScale) / 16f;
		
		transform.localScale = new Vector3(finalWidth,finalHeight,1f);
		
		RenderTexture renderTex = new RenderTexture(renderWidth,renderHeight,24);
		renderTex.filterMode = FilterMode.Point;
		
		foreach(Camera cam in renderCameras) {
			cam.targetTexture = renderTex;
		}
		
		renderer.material.mainTexture = renderTex;
		
		Shader.SetGlobalFloat("_ScreenScale",scale);
		
		finalScaleFactor = artScale * scale;
	}
	
	/// <summary>
	/// Doubles from 1 until it reaches the target, so 960 gives 1024 and 0.5 gives 1.
	/// </summary>
	protected int closestPowerOfTwo(float target) {
		int result=1;
		while(result < target) {
			result *= 2;
		}
		
		return result;
	}
}

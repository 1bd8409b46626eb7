/*
 * Lays out nine child sprites as a resizable frame. The center stretches to fill the inner area,
 * edges stretch along one axis, and corners keep their size. Border widths are divided by 16 once,
 * and generateSlice calls Start first if that has not happened yet. Each layout resets every scale
 * to one, measures each sprite's unscaled size in local units, then scales and places the pieces
 * flush against the inner area.
 */
using UnityEngine;

/// <summary>
/// Nine slice sprite.
/// </summary>
public class NineSliceSprite : MonoBehaviour 
{
	public SpriteRenderer topBorderSprite;
	public SpriteRenderer topRightBorderSprite;
	public SpriteRenderer rightBorderSprite;
	public SpriteRenderer bottomRightBorderSprite;
	public SpriteRenderer bottomBorderSprite;
	public SpriteRenderer bottomLeftBorderSprite;
	public SpriteRenderer leftBorderSprite;
	public SpriteRenderer topLeftBorderSprite;
	public SpriteRenderer centerSprite;

	/// <summary>
	/// Inspector values; Start divides each one by 16, so the default 4 becomes 0.25.
	/// </summary>
	public float topBorder = 4;
	public float rightBorder = 4;
	public float bottomBorder = 4;
	public float leftBorder = 4;

	/// <summary>
	/// The whole frame size in local units, compared against the borders after they are divided.
	/// </summary>
	public float width = 64;
	public float height = 64;
	
	protected bool _initialized = false;
	public bool sliceOnStart;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start ()
	{
		// The flag stops the division from repeating when generateSlice calls Start again.
		if (!_initialized)
		{
			topBorder/=16;
			rightBorder/=16;
			bottomBorder/=16;
			leftBorder/=16;

			_initialized = true;
		}

		// slice the sprite
		if (sliceOnStart)
		{
			generateSlice();	
		}
	}

	/// <summary>
	/// Generates the slice.
	/// </summary>
	public void generateSlice()
	{
		if (!_initialized)
		{
			Start();
		}

		// These size checks only log; the layout still runs.
		if (leftBorder+rightBorder > width)
		{
			Debug.LogError("NineSlice width too small");
		}
		
		if (topBorder+bottomBorder > height)
		{
			Debug.LogError("NineSlice height too small");
		}

		//reset sprite scale
		centerSprite.transform.localScale = Vector3.one;
		
		//reset border sprite scale
		topBorderSprite.transform.localScale = Vector3.one;
		topRightBorderSprite.transform.localScale = Vector3.one;
		rightBorderSprite.transform.localScale = Vector3.one;
		bottomRightBorderSprite.transform.localScale = Vector3.one;
		bottomBorderSprite.transform.localScale = Vector3.one;
		bottomLeftBorderSprite.transform.localScale = Vector3.one;
		leftBorderSprite.transform.localScale = Vector3.one;
		topLeftBorderSprite.transform.localScale = Vector3.one;

		// The inner area: a width of 64 with both side borders at 0.25 gives 63.5.
		float renderWidth = width - (rightBorder+leftBorder);
		float renderHeight = height - (topBorder+bottomBorder);
		

		
		// Bounds are in world space, so dividing by this object's lossy scale gives local units.
		// This holds because the scales were just reset to one.
		float xScale = transform.lossyScale.x;
		float yScale = transform.lossyScale.y;
		
		// This scale stretches the center to the inner size: a center 1 unit wide gets 63.5 / 1 =
		// 63.5.
		float newScaleX = renderWidth/((centerSprite.bounds.size)/xScale).x;
		float newScaleY = renderHeight/((centerSprite.bounds.size)/yScale).y;
		
		centerSprite.transform.localScale = new Vector3(newScaleX, newScaleY, centerSprite.transform.localScale.z);
		
		
		newScaleX = renderWidth/((topBorderSprite.bounds.size)/xScale).x;
		
		topBorderSprite.transform.localScale = new Vector3(newScaleX, topBorderSprite.transform.localScale.y, topBorderSprite.transform.localScale.z);
		
		// Each edge sits half the inner size plus half its own size from the center, so its inner
		// side touches the center piece.
		float topBorderPosY = renderHeight/2 + ((topBorderSprite.bounds.size)/yScale).y/2;
		topBorderSprite.transform.localPosition = new Vector3(0, topBorderPosY, topBorderSprite.transform.localPosition.z);
		
		float topRightPosX = renderWidth/2 + ((topRightBorderSprite.bounds.size)/xScale).x/2;
		topBorderPosY = renderHeight/2 + ((topRightBorderSprite.bounds.size)/yScale).y/2;
		
		topRightBorderSprite.transform.localPosition = new Vector3(topRightPosX, topBorderPosY, topRightBorderSprite.transform.localPosition.z);
		
		
		// Side edges stretch only in height; their x position uses their unscaled width.
		newScaleY = renderHeight/((rightBorderSprite.bounds.size)/yScale).y;
		rightBorderSprite.transform.localScale = new Vector3(rightBorderSprite.transform.localScale.x, newScaleY, rightBorderSprite.transform.localScale.z);
		
		topRightPosX = renderWidth/2 + ((rightBorderSprite.bounds.size)/xScale).x/2;
		rightBorderSprite.transform.localPosition = new Vector3(topRightPosX, 0, rightBorderSprite.transform.localPosition.z);
		
		
		topRightPosX = renderWidth/2 + ((bottomRightBorderSprite.bounds.size)/xScale).x/2;
		topBorderPosY = -renderHeight/2 - ((bottomRightBorderSprite.bounds.size)/yScale).y/2;
		
		bottomRightBorderSprite.transform.localPosition = new Vector3(topRightPosX, topBorderPosY, bottomRightBorderSprite.transform.localPosition.z);
		
		
		newScaleX = renderWidth/((bottomBorderSprite.bounds.size)/xScale).x;
		bottomBorderSprite.transform.localScale = new Vector3(newScaleX, bottomBorderSprite.transform.localScale.y, bottomBorderSprite.transform.localScale.z);
		
		topBorderPosY = -renderHeight/2 - ((bottomBorderSprite.bounds.size)/yScale).y/2;
		bottomBorderSprite.transform.localPosition = new Vector3(0, topBorderPosY, bottomBorderSprite.transform.localPosition.z);
		
		
		
		// Left-side pieces mirror the right-side pieces, with x negated.
		topRightPosX = -renderWidth/2 - ((bottomLeftBorderSprite.bounds.size)/xScale).x/2;
		topBorderPosY = -renderHeight/2 - ((bottomLeftBorderSprite.bounds.size)/yScale).y/2;
		
		bottomLeftBorderSprite.transform.localPosition = new Vector3(topRightPosX, topBorderPosY, bottomLeftBorderSprite.transform.localPosition.z);
		
		newScaleY = renderHeight/((leftBorderSprite.bounds.size)/yScale).y;
		leftBorderSprite.transform.localScale = new Vector3(leftBorderSprite.transform.localScale.x, newScaleY, leftBorderSprite.transform.localScale.z);
		
		topRightPosX = -renderWidth/2 - ((leftBorderSprite.bounds.size)/xScale).x/2;
		leftBorderSprite.transform.localPosition = new Vector3(topRightPosX, 0, leftBorderSprite.transform.localPosition.z);
		
		topRightPosX = -renderWidth/2 - ((topLeftBorderSprite.bounds.size)/xScale).x/2;
		topBorderPosY = renderHeight/2 + ((topLeftBorderSprite.bounds.size)/yScale).y/2;
		
		topLeftBorderSprite.transform.localPosition = new Vector3(topRightPosX, topBorderPosY, topRightBorderSprite.transform.localPosition.z);
	}
}

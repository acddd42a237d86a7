/*
 * Once at start, rescales all GUIText in the scene from the origW×origH layout to the current
 * screen, scaling each pixel offset axis by its own ratio.
 */
using System;
using UnityEngine;

public class TextScaleController : MonoBehaviour
{
	public float origW = 1200f;

	public float origH = 720f;

	private void Start()
	{
		float widthScale = Screen.width / this.origW;
		float heightScale = Screen.height / this.origH;
		foreach (GUIText guiText in UnityEngine.Object.FindObjectsOfType<GUIText>())
		{
			Vector2 pixelOffset = guiText.pixelOffset;
			int fontSize = guiText.fontSize;
			guiText.pixelOffset = new Vector2(pixelOffset.x * widthScale, pixelOffset.y * heightScale);
			// Font size follows only the width ratio and is truncated: at 1800 px wide the scale
			// is 1.5, so size 15 becomes 22.
			guiText.fontSize = (int)(fontSize * widthScale);
		}
	}
}

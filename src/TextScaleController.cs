using System;
using UnityEngine;

public class TextScaleController : MonoBehaviour
{
	public float origW = 1200f;

	public float origH = 720f;

	private void Start()
	{
		float num = (float)Screen.width / this.origW;
		float num2 = (float)Screen.height / this.origH;
		GUIText[] array = UnityEngine.Object.FindObjectsOfType<GUIText>();
		GUIText[] array2 = array;
		foreach (GUIText gUIText in array2)
		{
			Vector2 pixelOffset = gUIText.pixelOffset;
			int fontSize = gUIText.fontSize;
			gUIText.pixelOffset = new Vector2(pixelOffset.x * num, pixelOffset.y * num2);
			gUIText.fontSize = (int)((float)fontSize * num);
		}
	}
}

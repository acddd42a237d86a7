/*
 * Cuts circular images out of textures and returns new textures whose pixels outside the circle
 * are transparent. The outer variant pads the source into a square whose circle encloses it. The
 * inner variants crop a circle of given centre and radius, and CreateCircleTexture only forwards
 * its arguments to them.
 */
using System;
using UnityEngine;
namespace dorrono.unity.Lib
{
	public class TextureCircleService
	{
		public Texture2D CreateOuterCircle(Texture2D sourceTex)
		{
			// The radius is half the source diagonal, so the square's circle reaches the source
			// corners; a 300×400 source gives radius 250, a 500×500 texture and offsets 100 and 50
			// that centre it.
			int radius = (int)Math.Sqrt(Math.Pow(sourceTex.width, 2) + Math.Pow(sourceTex.height, 2)) / 2;
			int size = radius * 2;
			int offsetX = (size - sourceTex.width) / 2;
			int offsetY = (size - sourceTex.height) / 2;
			Texture2D circleTexture = new Texture2D(size, size);
			for (int i = 0; i < size; i++)
			{
				for (int j = 0; j < size; j++)
				{
					float dx = i - radius;
					float dy = j - radius;
					float distance = Mathf.Sqrt(dx * dx + dy * dy);
					// Only pixels inside both the circle and the centred source rectangle copy
					// colour; all padding turns clear.
					if (distance <= radius && i >= offsetX && i < offsetX + sourceTex.width && j >= offsetY && j < offsetY + sourceTex.height)
					{
						circleTexture.SetPixel(i, j, sourceTex.GetPixel(i - offsetX, j - offsetY));
					}
					else
					{
						circleTexture.SetPixel(i, j, Color.clear);
					}
				}
			}
			circleTexture.Apply();
			return circleTexture;
		}

		public Texture2D CreateInnerCircle(Texture2D sourceTex)
		{
			// Picks the largest centred circle: a 400×300 source gives r 150 at (200,150).
			int diameter = Math.Min(sourceTex.width, sourceTex.height);
			return CreateInnerCircle(sourceTex, sourceTex.width, sourceTex.height, diameter / 2, sourceTex.width / 2, sourceTex.height / 2);
		}

		public Texture2D CreateInnerCircle(Texture2D sourceTex, int width, int height, float r, float cx, float cy)
		{
			Texture2D circleTexture = new Texture2D(width, height);
			// Walks the circle's bounding square and shifts it to the origin; for a 400×300
			// source, columns 50–349 land in 0–299, and the rest of the width×height texture is
			// not written.
			for (int i = (int)(cx - r); i < cx + r; i++)
			{
				for (int j = (int)(cy - r); j < cy + r; j++)
				{
					float dx = i - cx;
					float dy = j - cy;
					float distance = Mathf.Sqrt(dx * dx + dy * dy);
					if (distance <= r)
					{
						circleTexture.SetPixel(i - (int)(cx - r), j - (int)(cy - r), sourceTex.GetPixel(i, j));
					}
					else
					{
						circleTexture.SetPixel(i - (int)(cx - r), j - (int)(cy - r), Color.clear);
					}
				}
			}
			circleTexture.Apply();
			return circleTexture;
		}

		public Texture2D CreateCircleTexture(int width, int height, float r, float cx, float cy, Texture2D sourceTex)
		{
			return CreateInnerCircle(sourceTex, width, height, r, cx, cy);
		}
	}
}

using System;
using UnityEngine;
namespace dorrono.unity.Lib
{
	public class TextureCircleService
	{
		public Texture2D CreateOuterCircle(Texture2D sourceTex)
		{
			int num = (int)Math.Sqrt(Math.Pow((double)sourceTex.width, 2.0) + Math.Pow((double)sourceTex.height, 2.0)) / 2;
			int num2 = num * 2;
			int num3 = (num2 - sourceTex.width) / 2;
			int num4 = (num2 - sourceTex.height) / 2;
			Color[] pixels = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);
			Texture2D texture2D = new Texture2D(num2, num2);
			for (int i = 0; i < num2; i++)
			{
				for (int j = 0; j < num2; j++)
				{
					float num5 = (float)(i - num);
					float num6 = (float)(j - num);
					float num7 = Mathf.Sqrt(num5 * num5 + num6 * num6);
					if ((float)num7 <= (float)num && (float)i >= (float)num3 && i < num3 + sourceTex.width && (float)j >= (float)num4 && j < num4 + sourceTex.height)
					{
						texture2D.SetPixel(i, j, sourceTex.GetPixel(i - num3, j - num4));
					}
					else
					{
						texture2D.SetPixel(i, j, Color.clear);
					}
				}
			}
			texture2D.Apply();
			return texture2D;
		}

		public Texture2D CreateInnerCircle(Texture2D sourceTex)
		{
			int radiusR = Math.Min(sourceTex.width, sourceTex.height);
			return CreateInnerCircle(sourceTex, sourceTex.width, sourceTex.height, (float)(radiusR / 2), (float)(sourceTex.width / 2), (float)(sourceTex.height / 2));
		}

		public Texture2D CreateInnerCircle(Texture2D sourceTex, int h, int w, float r, float cx, float cy)
		{
			Color[] pixels = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);
			Texture2D texture2D = new Texture2D(h, w);
			for (int i = (int)(cx - r); (float)i < cx + r; i++)
			{
				for (int j = (int)((float)(cy - (float)r) + 0f); (float)j < cy + r; j = (int)((float)j + 1f))
				{
					float num = (float)i - cx;
					float num2 = (float)j - cy;
					float num3 = Mathf.Sqrt(num * num + num2 * num2);
					if (num3 <= r)
					{
						texture2D.SetPixel(i - (int)(cx - r), j - (int)(cy - r), sourceTex.GetPixel(i, j));
					}
					else
					{
						texture2D.SetPixel(i - (int)(cx - r), j - (int)(cy - r), Color.clear);
					}
				}
			}
			texture2D.Apply();
			return texture2D;
		}

		public Texture2D CreateCircleTexture(int h, int w, float r, float cx, float cy, Texture2D sourceTex)
		{
			Color[] pixels = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);
			Texture2D texture2D = new Texture2D(h, w);
			for (int i = (int)(cx - r); (float)i < cx + r; i++)
			{
				for (int j = (int)((float)(cy - (float)r) + 0f); (float)j < cy + r; j = (int)((float)j + 1f))
				{
					float num = (float)i - cx;
					float num2 = (float)j - cy;
					float num3 = Mathf.Sqrt(num * num + num2 * num2);
					if (num3 <= r)
					{
						texture2D.SetPixel(i - (int)(cx - r), j - (int)(cy - r), sourceTex.GetPixel(i, j));
					}
					else
					{
						texture2D.SetPixel(i - (int)(cx - r), j - (int)(cy - r), Color.clear);
					}
				}
			}
			texture2D.Apply();
			return texture2D;
		}
	}
}

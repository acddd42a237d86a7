/*
 * Captures the rendered screen without the UI canvas, saves it as a timestamped PNG under the
 * app's persistent data folder, and hands the file to Android through an ACTION_SEND intent. Share
 * starts the ShareScreenshot coroutine unless one is still running. The coroutine hides the
 * canvas, waits for rendering to finish and does the capture and share inside a try block. It then
 * clears the busy flag and shows the canvas again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
namespace dorrono.unity.Lib
{
	public class ShareImageController : MonoBehaviour
	{
		/// <summary>
		/// Stays set for the whole coroutine, so Share calls made during a capture are ignored.
		/// </summary>
		private bool _isProcessing;

		public GameObject UiCanvas;

		public void Share()
		{
			if (!this._isProcessing)
			{
				base.StartCoroutine(this.ShareScreenshot());
			}
		}

		public IEnumerator ShareScreenshot()
		{
			this._isProcessing = true;
			yield return null;
			if (this.UiCanvas != null)
			{
				this.UiCanvas.GetComponent<Canvas>().enabled = false;
			}
			// ReadPixels has to run after the frame, now drawn without the canvas, has been
			// rendered.
			yield return new WaitForEndOfFrame();
			try
			{
				Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
				texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
				texture.Apply();
				string tempDir = Path.Combine(Application.persistentDataPath, "Temp");
				string path = Path.Combine(tempDir, "ScreenShots");
				if (!Directory.Exists(tempDir))
				{
					Directory.CreateDirectory(tempDir);
				}
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				byte[] bytes = texture.EncodeToPNG();
				// The texture is needed only until it is encoded, so it is destroyed before the
				// file is written.
				Destroy(texture);
				// File names use local time to the second, so they sort in capture order.
				string screenshotPath = Path.Combine(path, DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
				File.WriteAllBytes(screenshotPath, bytes);
				Debug.Log("ShareImageController.ShareScreenshot() destination: " + screenshotPath);
				Debug.Log("ShareImageController.ShareScreenshot() UNITY_ANDROID ");

				var sIntent = new AndroidJavaClass ("android.content.Intent");
				AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
				intentObject.Call<AndroidJavaObject> ("setAction", sIntent.GetStatic<string> ("ACTION_SEND"));
				var uri = new AndroidJavaClass ("android.net.Uri");
				var uObject = uri.CallStatic<AndroidJavaObject>("parse", "file://" + screenshotPath);
				intentObject.Call<AndroidJavaObject>("putExtra",sIntent.GetStatic<string>("EXTRA_STREAM"),uObject);
				intentObject.Call<AndroidJavaObject>("setType", "image/png");
				AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
				currentActivity.Call("startActivity", intentObject);


			}
			catch (Exception ex)
			{
				// Failures are only logged; the busy flag and the canvas are still restored below.
				Debug.LogError("ShareImageController.ShareScreenshot(): " + ex);
			}
			this._isProcessing = false;
			if (this.UiCanvas != null)
			{
				this.UiCanvas.GetComponent<Canvas>().enabled = true;
			}
		}
	}
}

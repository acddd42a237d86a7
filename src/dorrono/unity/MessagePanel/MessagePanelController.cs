/*
 * A scene panel that shows a title and body until its OK button or Close hides it; MessageBox
 * reaches it through a static instance set in Start.
 */
using UnityEngine;
using UnityEngine.UI;
namespace dorrono.unity.MessagePanel
{
	public class MessagePanelController : MonoBehaviour
	{
		public Text TitleText;

		public Text BodyText;

		public Button OkButton;

		public GameObject MessagePanel;

		/// <summary>
		/// Null until a panel's Start has run; the panel started last wins.
		/// </summary>
		private static MessagePanelController _instance;

		public static MessagePanelController GetInstance()
		{
			return MessagePanelController._instance;
		}

		private void Start()
		{
			if (this.OkButton != null)
			{
				this.OkButton.onClick.AddListener(delegate
				{
					this.Close();
				});
			}
			MessagePanelController._instance = this;
		}

		public void Close()
		{
			if (this.MessagePanel != null)
			{
				this.MessagePanel.SetActive(false);
			}
		}

		public void Show(string title, string body)
		{
			if (this.TitleText != null)
			{
				this.TitleText.text = title;
			}
			if (this.BodyText != null)
			{
				this.BodyText.text = body;
			}
			if (this.MessagePanel != null)
			{
				this.MessagePanel.SetActive(true);
			}
			// Each child scrollbar is set to 1, the top for vertical scrollbars that run bottom to
			// top.
			foreach (Scrollbar scrollbar in GetComponentsInChildren<Scrollbar>())
			{
				scrollbar.value = 1f;
			}
		}
	}
}

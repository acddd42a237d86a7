/*
 * Chooses the UI language at start and applies it. A choice saved in PlayerPrefs under "Language"
 * wins; otherwise the device's system language is mapped to a locale code, with English as the
 * fallback. Each choice is saved, loaded through I18n and then written into the label fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using dorrono.unity.MessagePanel;

namespace dorrono.unity.Locales
{
	public class I18nController : MonoBehaviour
	{
		public Text MsgBoxOkBtn;

		public Text ImpressumMsgBoxTitle;

		/// <summary>
		/// Only the OK button label is refreshed here; errors are logged and also shown in the
		/// message box.
		/// </summary>
		private void DoTranslations()
		{
			try
			{
				if (this.MsgBoxOkBtn != null)
				{
					this.MsgBoxOkBtn.text = I18n.__("MsgBoxOkBtn");
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
				MessageBox.Show(ex);
			}
		}

		private void Start()
		{
			this.InitLanguage();
		}

		/// <summary>
		/// Saving first means the next start takes the stored branch and skips detection.
		/// </summary>
		private void SetLanguage(string locale)
		{
			PlayerPrefs.SetString("Language", locale);
			I18n.SetLocale(locale);
			this.DoTranslations();
		}

		private void InitLanguage()
		{
			if (PlayerPrefs.HasKey("Language"))
			{
				this.SetLanguage(PlayerPrefs.GetString("Language"));
			}
			else
			{
				// The codes are resource names under Locales; Catalan maps to "es", Ukrainian to
				// "ru" and Unknown to "en".
				switch (Application.systemLanguage)
				{
				case SystemLanguage.Arabic:
					this.SetLanguage("ar");
					break;
				case SystemLanguage.English:
					this.SetLanguage("en");
					break;
				case SystemLanguage.French:
					this.SetLanguage("fr");
					break;
				case SystemLanguage.German:
					this.SetLanguage("de");
					break;
				case SystemLanguage.Italian:
					this.SetLanguage("it");
					break;
				case SystemLanguage.Japanese:
					this.SetLanguage("jp");
					break;
				case SystemLanguage.Korean:
					this.SetLanguage("ko");
					break;
				case SystemLanguage.Portuguese:
					this.SetLanguage("pr");
					break;
				case SystemLanguage.Russian:
					this.SetLanguage("ru");
					break;
				case SystemLanguage.Catalan:
					this.SetLanguage("es");
					break;
				case SystemLanguage.Spanish:
					this.SetLanguage("es");
					break;
				case SystemLanguage.Thai:
					this.SetLanguage("th");
					break;
				case SystemLanguage.Turkish:
					this.SetLanguage("tr");
					break;
				case SystemLanguage.Ukrainian:
					this.SetLanguage("ru");
					break;
				case SystemLanguage.ChineseSimplified:
					this.SetLanguage("zh-si");
					break;
				case SystemLanguage.ChineseTraditional:
					this.SetLanguage("zh-tr");
					break;
				case SystemLanguage.Chinese:
					this.SetLanguage("zh");
					break;
				case SystemLanguage.Unknown:
					this.SetLanguage("en");
					break;
				}
				// System languages without a case, such as Dutch, leave the key unset, so English
				// is chosen here.
				if (!PlayerPrefs.HasKey("Language"))
				{
					this.SetLanguage("en");
				}
			}
		}
	}
}

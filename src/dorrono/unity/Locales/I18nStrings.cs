/*
 * Holds one locale's strings, filled from JSON by I18n with JsonUtility, so each public field name
 * is both the JSON key and the lookup key. The fields carry German-language defaults, and a string
 * indexer maps key names to fields for I18n.__.
 */
using System;

namespace dorrono.unity.Locales
{
	[Serializable]
	public class I18nStrings
	{
		public string MsgBoxOkBtn = "OK";

		public string ImpressumMsgBoxTitle = "Impressum";

		public string ImpressumMsgBoxBody = "Beispiel AG\nMusterstraße 1\n12345 Musterstadt\nDeutschland\nTelefon: +49 (0) 0000.000-0 \nFax:  +49 (0) 0000.000-000 \ninfo@company.example \nWeitere Informationen unter: http://www.company.example/de/submenu/impressum.html";

		public string HelpMsgBoxTitle = "Hilfe";

		public string HelpMsgBoxBody = "Den Marker können Sie hier herunterladen: http://www.company.example/fileadmin/data/res/AR_Marker.pdf";

		public string HelpUri = "http://my.company.example/index.php?id=29";

		public string ErrorMsgBoxTitle = "Error";

		public string ErrorMsgBoxBody = "Es ist ein allgemeiner Fehler aufgetreten";

		/// <summary>
		/// MessageBox formats this title with the HTTP status code as {0}, and the body below with
		/// code, description and URI as {0} to {2}.
		/// </summary>
		public string ErrorNetworkMsgBoxTitle = "Error";

		public string ErrorNetworkMsgBoxBody = "Es ist ein allgemeiner Netzwerkfehler aufgetreten";

		/// <summary>
		/// Adding a string needs both a field and a case here; keys with no case return empty,
		/// which I18n treats as missing and falls back from.
		/// </summary>
		public string this[string key]
		{
			get
			{
				switch (key)
				{
				case "MsgBoxOkBtn":
					return this.MsgBoxOkBtn;
				case "ImpressumMsgBoxTitle":
					return this.ImpressumMsgBoxTitle;
				case "ImpressumMsgBoxBody":
					return this.ImpressumMsgBoxBody;
				case "HelpMsgBoxTitle":
					return this.HelpMsgBoxTitle;
				case "HelpMsgBoxBody":
					return this.HelpMsgBoxBody;
				case "HelpUri":
					return this.HelpUri;
				case "ErrorMsgBoxTitle":
					return this.ErrorMsgBoxTitle;
				case "ErrorMsgBoxBody":
					return this.ErrorMsgBoxBody;
				case "ErrorNetworkMsgBoxTitle":
					return this.ErrorNetworkMsgBoxTitle;
				case "ErrorNetworkMsgBoxBody":
					return this.ErrorNetworkMsgBoxBody;
				default:
					return string.Empty;
				}
			}
		}
	}
}

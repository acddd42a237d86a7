using System;
using System.Net;
using UnityEngine;

using dorrono.unity.CircleMenu;
using dorrono.unity.Locales;
using dorrono.unity.Lib;

namespace dorrono.unity.MessagePanel {
public static class MessageBox
{
	public static void Show(string title, string body)
	{
		UnityThreadHelper.Dispatcher.Dispatch(() => {
			MessagePanelController messagePanelController = MessagePanelController.GetInstance();

			if (messagePanelController != null) {
			messagePanelController.Show(title, body);
			}
		});
	}

	public static void Show(Exception ex)
	{
		if (ex is WebException && (ex as WebException).Response is HttpWebResponse)
		{
			WebException ex2 = ex as WebException;
			HttpWebResponse httpWebResponse = ex2.Response as HttpWebResponse;
			Show(string.Format(I18n.__("ErrorNetworkMsgBoxTitle"), (int)httpWebResponse.StatusCode), string.Format(I18n.__("ErrorNetworkMsgBoxBody"), (int)httpWebResponse.StatusCode, httpWebResponse.StatusDescription, ex2.Response.ResponseUri), ex);
		}
		else
		{
			Show(I18n.__("ErrorMsgBoxTitle"), I18n.__("ErrorMsgBoxBody"), ex);
		}
	}

	public static void Show(string title, string body, Exception ex)
	{
		string text = body;
		if (SettingsController.GetInstance().Settings.ShowExceptionsInMsgBox)
		{
			text = text + "\n\n" + ex;
		}
		Show(title, text);
	}
}

}

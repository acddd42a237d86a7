/*
 * Static entry points for showing the message panel. Exceptions become localized error texts,
 * optionally with the exception appended, and the panel update is handed to the thread helper's
 * dispatcher instead of running inline.
 */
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

			// When no panel has registered, the message is dropped.
			if (messagePanelController != null) {
			messagePanelController.Show(title, body);
			}
		});
	}

	public static void Show(Exception ex)
	{
		// HTTP failures use the network texts: a 404, for example, fills {0} with 404, {1} with
		// the status description and {2} with the response URI.
		if (ex is WebException && (ex as WebException).Response is HttpWebResponse)
		{
			WebException webException = ex as WebException;
			HttpWebResponse httpWebResponse = webException.Response as HttpWebResponse;
			Show(string.Format(I18n.__("ErrorNetworkMsgBoxTitle"), (int)httpWebResponse.StatusCode), string.Format(I18n.__("ErrorNetworkMsgBoxBody"), (int)httpWebResponse.StatusCode, httpWebResponse.StatusDescription, webException.Response.ResponseUri), ex);
		}
		else
		{
			Show(I18n.__("ErrorMsgBoxTitle"), I18n.__("ErrorMsgBoxBody"), ex);
		}
	}

	public static void Show(string title, string body, Exception ex)
	{
		string message = body;
		// A settings flag decides whether the full exception text is appended after a blank line.
		if (SettingsController.GetInstance().Settings.ShowExceptionsInMsgBox)
		{
			message = message + "\n\n" + ex;
		}
		Show(title, message);
	}
}

}

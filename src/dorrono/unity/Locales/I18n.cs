/*
 * Provides global string lookup: SetLocale loads the chosen locale's JSON resource. __ falls back
 * to a lazily loaded "_default" resource when the active one is missing or lacks the key.
 */
using System;
using UnityEngine;
namespace dorrono.unity.Locales
{
	public static class I18n
	{
		private static string _defaultLocale = "_default";

		private static I18nStrings _defaultTranslations;

		private static string _locale;

		private static I18nStrings _translations;

		public static void SetLocale(string locale)
		{
			try
			{
				Debug.Log("I18n.SetLocale(): " + locale);
				I18n._locale = locale;
				I18n._translations = I18n.ReadTranslations(locale);
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
		}

		/// <summary>
		/// Loads Resources/Locales/&lt;locale&gt; as a TextAsset; a missing asset or bad JSON is
		/// logged and yields null instead of throwing.
		/// </summary>
		private static I18nStrings ReadTranslations(string locale)
		{
			I18nStrings result = null;
			try
			{
				string resourcePath = "Locales/" + locale;
				TextAsset textAsset = UnityEngine.Resources.Load(resourcePath) as TextAsset;
				if (textAsset == null)
				{
					throw new Exception("Missing translation resource " + resourcePath);
				}
				result = JsonUtility.FromJson<I18nStrings>(textAsset.text);
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
			return result;
		}

		/// <summary>
		/// Empty strings count as missing in both layers, so keys that I18nStrings does not know
		/// end as null.
		/// </summary>
		public static string __(string key)
		{
			string translation = I18n._translations != null && !string.IsNullOrEmpty(I18n._translations[key]) ? I18n._translations[key] : null;
			if (translation == null)
			{
				if (I18n._defaultTranslations == null)
				{
					// Loaded at the first miss only; if loading fails it stays null and is tried
					// again on the next miss.
					I18n._defaultTranslations = I18n.ReadTranslations(I18n._defaultLocale);
				}
				translation = ((I18n._defaultTranslations == null || string.IsNullOrEmpty(I18n._defaultTranslations[key])) ? null : I18n._defaultTranslations[key]);
			}
			Debug.Log("I18n.__(): " + key + " -> " + translation);
			return translation;
		}
	}
}

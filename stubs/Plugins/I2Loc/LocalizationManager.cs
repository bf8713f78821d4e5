// Replacement of the localisation plug-in (I2.Loc): the current language, its code and the change
// event. The game ships no file of terms, so every term is missing and gives the empty string
// (GameUtil.TEXT then shows the key).
using System;

namespace I2.Loc
{
	public delegate void OnLocalizeCallback();

	public static class LocalizationManager
	{
		private static string s_language = "English";

		public static event OnLocalizeCallback OnLocalizeEvent;

		/// <summary>Setting another language raises OnLocalizeEvent.</summary>
		public static string CurrentLanguage
		{
			get { return s_language; }
			set
			{
				if (s_language == value)
					return;
				s_language = value;
				OnLocalizeEvent?.Invoke();
			}
		}

		public static string CurrentLanguageCode
		{
			get
			{
				switch (s_language)
				{
					case "English": return "en";
					case "Thai": return "th";
					default: return string.Empty;
				}
			}
		}
	}

	public static class ScriptLocalization
	{
		public static string Get(string term)
		{
			return string.Empty;
		}
	}
}

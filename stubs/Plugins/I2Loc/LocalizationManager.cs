// Replacement of the localisation plug-in (I2.Loc): the current language, its code and the change
// event, and the terms that the game ships in Resources/I2Languages (a CSV: a row "Key,<language>,…",
// then a row a term, no quotes); a missing term gives the empty string (GameUtil.TEXT then shows the key).
using System;
using System.Linq;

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
		static string[][] s_rows;

		public static string Get(string term)
		{
			s_rows ??= (UnityEngine.Resources.Load<UnityEngine.TextAsset>("I2Languages")?.ToString() ?? "").Split('\n').Where(l => l.Trim() != "").Select(l => l.TrimEnd('\r').Split(',')).ToArray();
			int col = s_rows.Length > 0 ? Array.IndexOf(s_rows[0], LocalizationManager.CurrentLanguage) : -1;
			string[] row = s_rows.Skip(1).FirstOrDefault(r => r[0] == term);
			return row != null && col > 0 && col < row.Length ? row[col] : string.Empty;
		}
	}
}

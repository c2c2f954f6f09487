// Stands in for the I2 Localization library: the current language and its code, the localize event,
// and the terms read from Resources/terms.tsv (one row a term, one column a language).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static readonly Dictionary<string, string> codes = new Dictionary<string, string>
		{
			{ "Russian", "ru" }, { "English", "en" }, { "Hebrew", "he" }, { "Czech", "cs" },
		};
		static string currentLanguage = "English";

		public static event Action OnLocalizeEvent;

		static LocalizationManager()
		{
			Engine.Resetting += () => { OnLocalizeEvent = null; currentLanguage = "English"; };
		}

		public static string CurrentLanguage
		{
			get { return currentLanguage; }
			set
			{
				currentLanguage = value;
				if (OnLocalizeEvent != null) OnLocalizeEvent();
			}
		}

		public static string CurrentLanguageCode
		{
			get { string code; return codes.TryGetValue(currentLanguage, out code) ? code : ""; }
		}
	}

	public static class ScriptLocalization
	{
		static string[] languages;
		static Dictionary<string, string[]> terms;

		/// <summary>The term in the current language, or null when the term or the language has no entry.</summary>
		public static string Get(string term)
		{
			if (terms == null)
			{
				string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "terms.tsv"));
				languages = lines[0].Split('\t');
				terms = new Dictionary<string, string[]>();
				for (int i = 1; i < lines.Length; i++)
				{
					string[] cells = lines[i].Split('\t');
					terms[cells[0]] = cells;
				}
			}
			string[] row;
			int column = Array.IndexOf(languages, LocalizationManager.CurrentLanguage);
			if (column < 1 || !terms.TryGetValue(term, out row) || column >= row.Length) return null;
			return row[column];
		}
	}
}

// Stand-in for I2 Localization's LocalizationManager: the current language, the language list and term look-up, read from the term table the game ships (Localization/I2Terms.csv).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static List<string> _languages;
        private static Dictionary<string, string[]> _terms;
        private static string _currentLanguage;
        private static readonly List<Localize> _activeLocalizers = new List<Localize>();

        static LocalizationManager()
        {
            // The engine's reset clears the chosen language and the registered components but
            // keeps the loaded table; I2 Localization has no such hook.
            UnityEngine.StandIn.Engine.Resetting += ResetState;
        }

        private static void ResetState()
        {
            _currentLanguage = null;
            _activeLocalizers.Clear();
        }

        /// <summary>
        /// Starts as the table's first language. Setting a name the table lacks picks the language
        /// it names without its region (for example "Spanish" gives "Spanish (Latin Americas)"); a
        /// language the table does not have at all is ignored. A change re-applies every enabled
        /// Localize.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                EnsureLoaded();
                if (_currentLanguage == null)
                {
                    _currentLanguage = _languages.Count > 0 ? _languages[0] : string.Empty;
                }
                return _currentLanguage;
            }
            set
            {
                string language = FindLanguage(value, true);
                if (language == null || language == CurrentLanguage)
                {
                    return;
                }
                _currentLanguage = language;
                LocalizeAll();
            }
        }

        /// <summary>
        /// The table's languages in column order (all are enabled).
        /// </summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            // SkipDisabled is ignored, since this stub has no disabled languages, while I2
            // Localization leaves disabled languages out when it is true.
            EnsureLoaded();
            return new List<string>(_languages);
        }

        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true)
        {
            return FindLanguage(Language, AllowDiscartingRegion) != null;
        }

        /// <summary>
        /// The term's text in the current language, or null when the table has no text for it.
        /// </summary>
        public static string GetTermTranslation(string Term)
        {
            EnsureLoaded();
            if (string.IsNullOrEmpty(Term))
            {
                return null;
            }
            string[] texts;
            if (!_terms.TryGetValue(Term, out texts))
            {
                return null;
            }
            int column = _languages.IndexOf(CurrentLanguage);
            if (column < 0 || column >= texts.Length || string.IsNullOrEmpty(texts[column]))
            {
                return null;
            }
            return texts[column];
        }

        internal static void StandInRegister(Localize localize)
        {
            if (!_activeLocalizers.Contains(localize))
            {
                _activeLocalizers.Add(localize);
            }
        }

        internal static void StandInUnregister(Localize localize)
        {
            _activeLocalizers.Remove(localize);
        }

        private static void LocalizeAll()
        {
            foreach (Localize localize in _activeLocalizers.ToArray())
            {
                if (localize != null)
                {
                    localize.OnLocalize();
                }
            }
        }

        private static string FindLanguage(string language, bool allowDiscardingRegion)
        {
            EnsureLoaded();
            if (string.IsNullOrEmpty(language))
            {
                return null;
            }
            foreach (string known in _languages)
            {
                if (known == language)
                {
                    return known;
                }
            }
            foreach (string known in _languages)
            {
                if (string.Equals(known, language, StringComparison.OrdinalIgnoreCase))
                {
                    return known;
                }
            }
            if (allowDiscardingRegion)
            {
                string wanted = WithoutRegion(language);
                foreach (string known in _languages)
                {
                    if (string.Equals(WithoutRegion(known), wanted, StringComparison.OrdinalIgnoreCase))
                    {
                        return known;
                    }
                }
            }
            return null;
        }

        private static string WithoutRegion(string language)
        {
            int bracket = language.IndexOf('(');
            return (bracket >= 0 ? language.Substring(0, bracket) : language).Trim();
        }

        /// <summary>
        /// Terms come from a CSV file read once here, where I2 Localization reads them from its
        /// language source assets. The header's cells after the first name the languages, and each
        /// later row gives a term and one text per language. Blank and repeated keys are skipped,
        /// and short rows are padded with empty text. With no file, an error is logged and the
        /// table stays empty, so CurrentLanguage is the empty string and every term gives null.
        /// </summary>
        private static void EnsureLoaded()
        {
            if (_languages != null)
            {
                return;
            }
            _languages = new List<string>();
            _terms = new Dictionary<string, string[]>();

            string path = Path.Combine(AppContext.BaseDirectory, "Localization", "I2Terms.csv");
            if (!File.Exists(path))
            {
                Debug.LogError("LocalizationManager: term table not found at " + path);
                return;
            }

            List<List<string>> rows = ParseCsv(File.ReadAllText(path, Encoding.UTF8));
            if (rows.Count == 0)
            {
                return;
            }
            List<string> header = rows[0];
            for (int i = 1; i < header.Count; i++)
            {
                _languages.Add(header[i].Trim());
            }
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                string key = row[0].Trim();
                if (key.Length == 0 || _terms.ContainsKey(key))
                {
                    continue;
                }
                string[] texts = new string[_languages.Count];
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i] = i + 1 < row.Count ? row[i + 1] : string.Empty;
                }
                _terms[key] = texts;
            }
        }

        /// <summary>
        /// Comma-separated rows; a field in double quotes may hold commas, line breaks and doubled
        /// quotes.
        /// </summary>
        private static List<List<string>> ParseCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            bool rowHasContent = false;
            int i = 0;
            if (text.Length > 0 && text[0] == '\uFEFF')
            {
                i = 1;
            }
            for (; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            field.Append('"');
                            i++;
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        field.Append(c);
                    }
                    continue;
                }
                switch (c)
                {
                    case '"':
                        quoted = true;
                        rowHasContent = true;
                        break;
                    case ',':
                        row.Add(field.ToString());
                        field.Clear();
                        rowHasContent = true;
                        break;
                    case '\r':
                        break;
                    case '\n':
                        if (rowHasContent || field.Length > 0)
                        {
                            row.Add(field.ToString());
                            rows.Add(row);
                        }
                        row = new List<string>();
                        field.Clear();
                        rowHasContent = false;
                        break;
                    default:
                        field.Append(c);
                        rowHasContent = true;
                        break;
                }
            }
            if (rowHasContent || field.Length > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}

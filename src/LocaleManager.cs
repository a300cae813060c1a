/*
 * Holds one language's text table and answers lookups by string ID. The constructor picks the
 * language from the system locale, falls back to English, and loads the matching .loc file.
 * Setting Language to a different value reloads the table, while getStringById and
 * getLocalePostfix read the current choice. Other managers, such as ButtonManager for its texture
 * name, need Instance set before they are built.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using System;
using System.Collections.Generic;
using System.IO;

namespace ActionCommander
{
    public class LocaleManager
    {
        /// <summary>
        /// Values index m_languageNames, so both lists must stay in the same order.
        /// </summary>
        public enum LanguageType
        {
            English = 0,
            French = 1,
            Italian = 2,
            German = 3,
            Spanish = 4,
            Japanese = 5
        }

        private static readonly string[] m_languageNames =
        {
            "English",
            "French",
            "Italian",
            "German",
            "Spanish",
            "Japanese"
        };

        private static LocaleManager ms_instance;
        public static LocaleManager Instance
        {
            get { return ms_instance; }
        }

        private System.Collections.Generic.SortedList<string, string> m_dictionary;

        private LanguageType m_language;
        public LanguageType Language
        {
            get { return m_language; }

            set
            {
                // Setting the language it already has does not reload the file.
                if (value != m_language)
                {
                    m_language = value;

                    _load();
                }
            }
        }

        public LocaleManager()
        {
            m_dictionary = new System.Collections.Generic.SortedList<string, string>();

            ms_instance = this;

            // fall back to english

            m_language = LanguageType.English;

            // Try to set Dictionary to System-Language

            var systemLanguage = SystemParameters.Language;

            // Any locale not listed here keeps English.
            if (systemLanguage != null)
            {
                switch (systemLanguage)
                {
                    case "en-US":
                        m_language = LanguageType.English;
                        break;

                    case "en-GB":
                        m_language = LanguageType.English;
                        break;

                    case "fr-FR":
                        m_language = LanguageType.French;
                        break;

                    case "it-IT":
                        m_language = LanguageType.Italian;
                        break;

                    case "de-DE":
                        m_language = LanguageType.German;
                        break;

                    case "es-ES":
                        m_language = LanguageType.Spanish;
                        break;

                    case "ja-JP":
                        m_language = LanguageType.Japanese;
                        break;
                }
            }

            _load();
        }

        /// <summary>
        /// An ID with no entry is returned as it is, so a key can serve as its own default text or
        /// file name.
        /// </summary>
        public string getStringById(string id)
        {
            string res;

            if (m_dictionary.TryGetValue(id, out res))
            {
                return res;
            }
            else
            {
                return id;
            }
        }

        /// <summary>
        /// Returns a suffix per language for locale-specific asset names. The final return covers
        /// values outside the enum.
        /// </summary>
        public string getLocalePostfix()
        {
            switch (this.Language)
            {
                case LanguageType.English:
                    return "_EN";
                case LanguageType.French:
                    return "_FR";
                case LanguageType.German:
                    return "_GE";
                case LanguageType.Italian:
                    return "_IT";
                case LanguageType.Spanish:
                    return "_SP";
                case LanguageType.Japanese:
                    return "_JP";

            }

            return "_EN";
        }

        private void _load()
        {
            // Cleared first so that no strings from the previous language survive a switch.
            m_dictionary.Clear();

            // Open Dictionary File

            string fileName = "/Application/Resources/Locale/" + m_languageNames[(int)m_language] + ".loc";

            // A missing file makes FileStream throw, and the table stays empty.
            FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            StreamReader sr = new StreamReader(fs);

            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();

                // Each line holds an ID, a tab, then the text. Only the first tab splits, so the
                // text may contain more tabs, and lines without a tab are skipped. A repeated ID
                // makes SortedList.Add throw.
                int offset = line.IndexOf('\t');

                if (offset >= 0)
                {
                    string id = line.Substring(0, offset);
                    string text = line.Substring(offset + 1);

                    m_dictionary.Add(id, text);
                }
            }

            sr.Close();
            sr.Dispose();
            fs.Dispose();
        }
    }
}

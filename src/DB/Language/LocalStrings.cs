using LanteTra;
using UnityEngine;

namespace DB.Language
{
    /// <summary>
    /// Loads the game's text in the player's language: every "tag value" file under
    /// Resources/local/[language]/strings. The language is the one chosen in the language window
    /// (kept in PlayerPrefs "language"), else English.
    /// </summary>
    public static class LocalStrings
    {
        public const string defaultLanguage = "en";

        /// <summary>
        /// The language chosen by the player, or the default one.
        /// </summary>
        public static string selectedLanguage
        {
            get
            {
                string lang = PlayerPrefs.GetString("language", defaultLanguage);
                return string.IsNullOrEmpty(lang) ? defaultLanguage : lang;
            }
        }

        /// <summary>
        /// Replaces the loaded strings with those of the given language; a language with no
        /// strings falls back to the default one.
        /// </summary>
        public static void Load(string language)
        {
            Localization.Clear();
            Localization.ParceResourceFolder(language, StringsPath(language));
            if (!Localization.StringExists("preloader.loading") && language != defaultLanguage)
                Localization.ParceResourceFolder(defaultLanguage, StringsPath(defaultLanguage));
        }

        public static void Load()
        {
            Load(selectedLanguage);
        }

        static string StringsPath(string language)
        {
            return "local/" + language + "/strings";
        }
    }
}

/*
 * Holds one flat table of localized strings keyed by tag, filled by parsing text assets from
 * Resources. On a missing tag, the lookups report a warning and return the marker #UNDEF#, except
 * GetStringOrNull, which returns null, and StringExists, which returns false. GetString also logs
 * an issue metric for the missing tag. Parsing adds to the table, with later definitions
 * overriding earlier ones, until Clear empties it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using LanteTra.Develop;


namespace LanteTra
{
    public static class Localization
    {
        static Dictionary<string, string> localString = new Dictionary<string, string>(300);

        /// <summary>
        /// Set by ParceResourceFolder and used in missing-string metrics as prefix_name.
        /// </summary>
        private static string _prefix;

        public static string prefix
        {
            get
            {
                return _prefix;
            }
        }

        public static string GetString(string name)
        {
            if (localString.ContainsKey(name))
            {

                return localString[name];
            }
            DevTools.Report("Local string '" + name + "' undefined", string.Empty, ReportLevel.warning);
            Metrics.LogEvent("issue", new MetricEventParam("local", _prefix + "_" + name));
            return "#UNDEF#";
        }

        /// <summary>
        /// Placeholders follow string.Format, so a template containing {2} with fewer than three
        /// arguments throws FormatException.
        /// </summary>
        public static string GetFormatetString (string templateName, params object[] obj)
        {
            if (localString.ContainsKey(templateName))
            {
                return string.Format(localString[templateName], obj);
            }
            DevTools.Report("Local template " + templateName + " undefined", string.Empty, ReportLevel.warning);
            return "#UNDEF#";
        }

        public static string GetFormatetString(string templateName, System.Globalization.NumberFormatInfo format, params object[] obj)
        {
            if (localString.ContainsKey(templateName))
            {
                return string.Format(format, localString[templateName], obj);
            }
            DevTools.Report("Local template " + templateName + " undefined", string.Empty, ReportLevel.warning);
            return "#UNDEF#";
        }

        public static string GetStringOrNull(string name)
        {
            if (localString.ContainsKey(name))
            {

                return localString[name];
            }
            return null;
        }

        public static bool StringExists(string name)
        {
            return localString.ContainsKey(name);
        }

        public static void Clear()
        {
            localString.Clear();
        }

        /// <summary>
        /// The prefix is recorded before loading, and each asset is unloaded once parsed, since
        /// only the parsed strings are kept.
        /// </summary>
        public static void ParceResourceFolder(string prefix, string path)
        {
            _prefix = prefix;
            TextAsset[] text = Resources.LoadAll<TextAsset>(path);
            foreach (TextAsset ta in text)
            {
                ParceText(ta.text);
                Resources.UnloadAsset(ta);
            }
        }

        public static void ParceResourceFile(string path)
        {
            TextAsset text = Resources.Load<TextAsset>(path);
            ParceText(text.text);
            Resources.UnloadAsset(text);
        }

        /// <summary>
        /// Each line is a tag and a value, split at the first space. Lines shorter than 3
        /// characters, lines starting with # or a space, and lines whose value is empty or #undef
        /// are skipped. A line tagged -&gt; appends its value on a new line to the last tag
        /// defined; for example, "title Hello" followed by "-&gt; world" stores "Hello\nworld".
        /// </summary>
        static void ParceText(string input)
        {
            string[] lines = Regex.Split(input, "\\r?\\n|\\r");
            string lastLocalName = null;
            for (int i = 0; i < lines.Length; i++)
            {
                string s = lines[i];

                if (s.Length < 3 || s[0] == '#')
                    continue;
                int spaceIndex = s.IndexOf(' ');
                if (spaceIndex <= 0)
                    continue;
                string tag = s.Substring(0, spaceIndex);
                // Trimming drops the separating spaces, so "name   Value " stores "Value".
                string val = s.Substring(spaceIndex).Trim();
                if (string.IsNullOrEmpty(val) || val == "#undef")
                    continue;

                if (tag == "->")
                {
                    if (localString.ContainsKey(lastLocalName))
                        localString[lastLocalName] += '\n' + val;
                    else
                        DevTools.Report("Localization multyline error ", "Last name: " + lastLocalName, ReportLevel.warning);
                    continue;
                }
                // A repeated tag replaces the earlier value, including one from an earlier file.
                localString[tag] = val;
                lastLocalName = tag;
            }
        }
    }
}

using System;
using UnityEngine;

namespace LanteTra.Develop
{
    /// <summary>
    /// Development reports: a title, an optional body (details, stack) and a level, written to
    /// the log through UnityEngine.Debug (log, warning, error; critical is an error marked
    /// CRITICAL). A report without a level is an error.
    /// </summary>
    public static class DevTools
    {
        /// <summary>
        /// Raised for every report, after it is logged.
        /// </summary>
        public static event Action<string, string, ReportLevel> onReport;

        public static void Report(string title)
        {
            Report(title, string.Empty, ReportLevel.error);
        }

        public static void Report(string title, string body)
        {
            Report(title, body, ReportLevel.error);
        }

        public static void Report(string title, string body, ReportLevel level)
        {
            string text = string.IsNullOrEmpty(body) ? title : title + "\n" + body;
            switch (level)
            {
                case ReportLevel.log:
                    Debug.Log(text);
                    break;
                case ReportLevel.warning:
                    Debug.LogWarning(text);
                    break;
                case ReportLevel.critical:
                    Debug.LogError("CRITICAL: " + text);
                    break;
                default:
                    Debug.LogError(text);
                    break;
            }

            if (onReport != null)
            {
                try
                {
                    onReport(title, body, level);
                }
                catch (Exception e)
                {
                    Debug.LogError("Report handler exception: " + e.Message);
                }
            }
        }
    }
}

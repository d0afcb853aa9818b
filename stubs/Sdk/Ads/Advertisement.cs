// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): a rewarded video "plays" at once, with no picture and nothing fetched, and ends as the host setting UNITY_ADS_RESULT says (watched by default).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Placements shown, in order, for tests to read.</summary>
        internal static readonly List<string> shown = new List<string>();
        /// <summary>
        /// How the next videos end: as the host setting UNITY_ADS_RESULT names it (Finished, Skipped
        /// or Failed; watched when unset), or as a test sets it.
        /// </summary>
        internal static ShowResult nextResult = ResultOfHostSetting();
        /// <summary>Whether a video is there to show; a test may take it away.</summary>
        internal static bool videoAvailable = true;

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized { get; private set; }
        public static bool isShowing { get; private set; }
        public static bool testMode { get; private set; }
        public static string gameId { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            if (string.IsNullOrEmpty(gameId))
                throw new ArgumentException("gameId must not be empty");
            Advertisement.gameId = gameId;
            Advertisement.testMode = testMode;
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && videoAvailable && !isShowing;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> callback = showOptions == null ? null : showOptions.resultCallback;
            if (!IsReady(placementId))
            {
                if (callback != null)
                    callback(ShowResult.Failed);
                return;
            }
            isShowing = true;
            shown.Add(placementId ?? "defaultVideo");
            isShowing = false;
            Console.WriteLine(" [Ads] video " + (placementId ?? "defaultVideo") + ": " + nextResult);
            if (callback != null)
                callback(nextResult);
        }

        static ShowResult ResultOfHostSetting()
        {
            string setting = System.Environment.GetEnvironmentVariable("UNITY_ADS_RESULT");
            if (string.IsNullOrEmpty(setting))
                return ShowResult.Finished;
            ShowResult result;
            if (!Enum.TryParse(setting, true, out result))
                throw new ArgumentException("UNITY_ADS_RESULT must be Finished, Skipped or Failed, not " + setting);
            return result;
        }
    }
}

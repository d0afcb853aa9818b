// Stand-in for Google Play Games' GooglePlayGames.PlayGamesPlatform (sign-in, achievements, events and saved games of the local player).
using System;
using System.Collections.Generic;
using System.Globalization;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames
{
    /// <summary>
    /// Sign-in answers through its callback, as the local player of this machine. Achievements are
    /// kept in persistentDataPath/GooglePlayGames/achievements.json (id to percent), saved games in
    /// that folder too (see <see cref="LocalSavedGameClient"/>). Nothing goes over the network.
    /// </summary>
    public class PlayGamesPlatform
    {
        private const string AchievementsFile = "achievements.json";
        private static PlayGamesPlatform instance;

        private readonly PlayGamesClientConfiguration configuration;
        private readonly PlayGamesLocalUser user;
        private readonly LocalSavedGameClient savedGameClient;
        private readonly LocalEventsClient eventsClient;
        private bool signedIn;

        /// <summary>Every progress report accepted (achievement id, percent as sent), in order, for tests to read.</summary>
        internal static readonly List<KeyValuePair<string, double>> reported = new List<KeyValuePair<string, double>>();

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            this.configuration = configuration;
            user = new PlayGamesLocalUser(this);
            savedGameClient = new LocalSavedGameClient(this);
            eventsClient = new LocalEventsClient(this);
        }

        public static bool DebugLogEnabled { get; set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        /// <summary>The platform made by InitializeInstance, or one with the default configuration.</summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                return instance;
            }
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public bool IsAuthenticated()
        {
            return signedIn;
        }

        /// <summary>
        /// An interactive sign-in always succeeds (there is nobody to decline it); a silent one
        /// succeeds only if the player signed in before and did not sign out.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (!signedIn)
            {
                if (silent && !PlayGamesLocalUser.consented)
                {
                    Log("silent sign-in: no earlier consent");
                    if (callback != null)
                        callback(false);
                    return;
                }
                signedIn = true;
                PlayGamesLocalUser.consented = true;
                Log("signed in as " + user.id);
            }
            if (callback != null)
                callback(true);
        }

        public void SignOut()
        {
            signedIn = false;
            PlayGamesLocalUser.consented = false;
            Log("signed out");
        }

        public ISavedGameClient SavedGame
        {
            get { return configuration.EnableSavedGames ? savedGameClient : null; }
        }

        public IEventsClient Events
        {
            get { return eventsClient; }
        }

        /// <summary>
        /// Sets an achievement's progress in percent (100 unlocks it). Progress never goes down, as on
        /// the service: a lower value, such as 0, only reveals the achievement. False when not signed in.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!signedIn || string.IsNullOrEmpty(achievementID))
            {
                if (callback != null)
                    callback(false);
                return;
            }
            reported.Add(new KeyValuePair<string, double>(achievementID, progress));
            Log("achievement " + achievementID + " progress " + progress.ToString(CultureInfo.InvariantCulture) + "%");
            Dictionary<string, string> map = LocalStore.ReadMap(AchievementsFile);
            double current = ParsePercent(map, achievementID);
            double value = Math.Max(current, Math.Max(0.0, Math.Min(100.0, progress)));
            map[achievementID] = value.ToString("R", CultureInfo.InvariantCulture) + ";" + DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
            LocalStore.WriteMap(AchievementsFile, map);
            if (callback != null)
                callback(true);
        }

        /// <summary>Every achievement reported so far, with its progress; an empty list when not signed in.</summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            var list = new List<IAchievement>();
            if (signedIn)
            {
                foreach (KeyValuePair<string, string> entry in LocalStore.ReadMap(AchievementsFile))
                {
                    string[] parts = entry.Value.Split(';');
                    long ticks = 0;
                    if (parts.Length > 1)
                        long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks);
                    list.Add(new Achievement(entry.Key, ParsePercent(entry.Value), false, new DateTime(ticks, DateTimeKind.Utc)));
                }
            }
            if (callback != null)
                callback(list.ToArray());
        }

        private static double ParsePercent(Dictionary<string, string> map, string id)
        {
            string value;
            return map.TryGetValue(id, out value) ? ParsePercent(value) : 0.0;
        }

        private static double ParsePercent(string value)
        {
            double percent;
            string number = value.Split(';')[0];
            return double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out percent) ? percent : 0.0;
        }

        internal static void Log(string message)
        {
            if (DebugLogEnabled)
                Console.WriteLine(" [Play Games] " + message);
        }
    }
}

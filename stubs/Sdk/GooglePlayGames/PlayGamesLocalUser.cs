// Stand-in for Google Play Games' GooglePlayGames.PlayGamesLocalUser (the player signed in on this machine).
using System;
using System.Text;
using System.Text.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The local player: a Play Games style id ("g" and 19 digits) made once and kept in
    /// persistentDataPath/GooglePlayGames/player.json, the machine's user name, no avatar.
    /// </summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        private const string FileName = "player.json";
        private readonly PlayGamesPlatform platform;
        private string playerId;
        private string playerName;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            this.platform = platform;
            Load();
        }

        private void Load()
        {
            Dictionary<string, string> data = LocalStore.ReadMap(FileName);
            if (!data.TryGetValue("id", out playerId) || string.IsNullOrEmpty(playerId))
            {
                var random = new System.Random();
                var sb = new StringBuilder("g");
                for (int i = 0; i < 19; i++)
                    sb.Append((char)('0' + random.Next(10)));
                playerId = sb.ToString();
                data["id"] = playerId;
            }
            if (!data.TryGetValue("userName", out playerName) || string.IsNullOrEmpty(playerName))
            {
                playerName = string.IsNullOrEmpty(System.Environment.UserName) ? "Player" : System.Environment.UserName;
                data["userName"] = playerName;
            }
            LocalStore.WriteMap(FileName, data);
        }

        /// <summary>Whether the player has signed in interactively and not signed out since (a silent sign-in needs it).</summary>
        internal static bool consented
        {
            get
            {
                string value;
                return LocalStore.ReadMap(FileName).TryGetValue("consented", out value) && value == "true";
            }
            set
            {
                Dictionary<string, string> data = LocalStore.ReadMap(FileName);
                data["consented"] = value ? "true" : "false";
                LocalStore.WriteMap(FileName, data);
            }
        }

        public string id
        {
            get { return authenticated ? playerId : string.Empty; }
        }

        public string userName
        {
            get { return authenticated ? playerName : string.Empty; }
        }

        /// <summary>No picture is published for the local player (nothing is downloaded).</summary>
        public string AvatarURL
        {
            get { return null; }
        }

        public bool authenticated
        {
            get { return platform.IsAuthenticated(); }
        }

        /// <summary>
        /// An id token for the signed-in player: header.payload.signature in base64url, the payload
        /// naming the player id and the time it was issued. Null when nobody is signed in.
        /// </summary>
        public string GetIdToken()
        {
            if (!authenticated)
                return null;
            string header = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}");
            var payload = new Dictionary<string, object>
            {
                { "sub", playerId },
                { "name", playerName },
                { "iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds() }
            };
            return header + "." + Base64Url(JsonSerializer.Serialize(payload)) + ".";
        }

        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}

/*
 * Signs the player in, either silently with the sign-in method stored in PlayerPrefs or explicitly
 * through the local or Google Play path, and reports the outcome as an AuthResult. Each path
 * initialises its social backend and then calls Social_Controller.active.Authentication. When that
 * finishes, a callback builds the profile path, key, player id and a user group from 0 to 9. The
 * callback then records the method used, so the next silent attempt follows the same path. Google
 * results come back through a static callback field, so only the most recent request receives
 * them. Logout stores a value that makes the next silent attempt report AuthType.none.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

namespace DB
{
    /// <summary>
    /// A value type, so SetGroup and SetAlternativePath change a copy and return it while the
    /// original stays as it was; callers must keep the returned value.
    /// </summary>
    public struct AuthResult
    {
        public readonly AuthType method;
        public string profilePath;
        public string alternativeProfilePath;
        public string key;
        public string playerID;
        public int userGroup;

        /// <summary>
        /// Starts from default so every field is assigned, then sets empty strings.
        /// alternativeProfilePath stays null until SetAlternativePath sets it.
        /// </summary>
        public AuthResult(AuthType result)
        {
            this = default(AuthResult);

            this.method = result;

            profilePath = String.Empty;
            key = String.Empty;
            playerID = String.Empty;
            userGroup = 0;
        }

        public AuthResult(AuthType result, string profilePath, string key, string playerID)
            : this(result)
        {
            this.profilePath = profilePath;
            this.key = key;
            this.playerID = playerID;
        }

        public AuthResult SetGroup(int userGroup)
        {
            var res = this;
            // Turns a negative group into its positive value, so a hash remainder of -4 from
            // Local_Auth becomes group 4.
            res.userGroup = userGroup < 0 ? -userGroup : userGroup;
            return res;
        }

        public AuthResult SetAlternativePath(string alternativeProfilePath)
        {
            var res = this;
            res.alternativeProfilePath = alternativeProfilePath;
            return res;
        }
    }

    public static class AuthenticationManager
    {
        const string profilePath_google = "google/{0}";
        const string profilePath_gameCenter = "gameCenter/{0}";
        
        public delegate void AuthCallback(AuthResult result);
        /// <summary>
        /// Shared by BeginSilentAuthentification, GooglePlay_Auth and GooglePlayServiceAuthResult.
        /// A newer request replaces the callback of one that is still pending.
        /// </summary>
        static AuthCallback currentRequestCB;

        public static void BeginSilentAuthentification(AuthCallback resultCB)
        {
            if (resultCB == null)
                throw new Exception("resultCB must be not null");
            currentRequestCB = resultCB;

            // Checked before GetString, because the "playService" default below hides whether a
            // method was ever stored. Authentication gets true only when one was.
            bool authMethodMissing = !PlayerPrefs.HasKey("authMethod");
            string authMethod = PlayerPrefs.GetString("authMethod", "playService");

            switch(authMethod)
            {
                case "playService":
                    InitGooglePlayService();
                    Social_Controller.active.Authentication(!authMethodMissing, GooglePlayServiceAuthResult);
                    break;

                case "local":
                    Local_Auth(resultCB);
                    break;
                // Any other stored value, including the "undef" written by Logout, reports
                // AuthType.none without contacting a service.
                default:
                    resultCB(new AuthResult(AuthType.none));
                    break;
            }
            
        }
        
        public static void Logout()
        {
            Social_Controller.active.Logout();
            PlayerPrefs.SetString("authMethod", "undef");
            PlayerPrefs.Save();
        }

        private static void InitLocal()
        {
            Social_LocalPlayer.Init();
        }

        public static void Local_Auth(AuthCallback resultCB)
        {
            InitLocal();
            Social_Controller.active.Authentication(false, (b) =>
            {
                PlayerPrefs.SetString("authMethod", "local");
                PlayerPrefs.Save();
                string deviceID = string.Empty;
                
                deviceID = SystemInfo.deviceUniqueIdentifier;

                // deviceID.GetHashCode() % 10 lies in -9..9, and SetGroup folds it into 0..9.
                resultCB(
                    new AuthResult(AuthType.local, "local/", deviceID, "local_player")
                        .SetGroup(deviceID.GetHashCode() % 10));
                Metrics.LogEvent("authentification", new MetricEventParam("local", new MetricEventParam("success", deviceID)));
               
            });
        }

        #region GooglePlayService
        public static void GooglePlay_Auth(AuthCallback resultCB)
        {
            currentRequestCB = resultCB;
            InitGooglePlayService();
            Social_Controller.active.Authentication(false, GooglePlayServiceAuthResult);
        }

        private static void InitGooglePlayService()
        {
            Social_GooglePlayServices.Init();
        }

        private static void GooglePlayServiceAuthResult(bool success)
        {
            if (success)
            {
                var userID = Social_Controller.localUser.id;

                ulong id;
                // Skips the first character of the id and parses the rest. If parsing fails, id
                // stays 0 and the group is 0; a parsed 12345 gives group 5.
                ulong.TryParse(Social_Controller.localUser.id.Substring(1), out id);

                currentRequestCB(
                    new AuthResult(AuthType.playService,
                                    String.Format(profilePath_google, userID), userID, userID)
                    .SetGroup((int)(id % 10))
                    );

                // The method is stored only on success, so a failed attempt leaves the earlier
                // choice in place.
                PlayerPrefs.SetString("authMethod", "playService");
                Metrics.LogEvent("authentification", new MetricEventParam("google", new MetricEventParam("success", new MetricEventParam("id", Social_Controller.localUser.id.Substring(1)))));
            }
            else
                currentRequestCB(new AuthResult(AuthType.none));
        }

        #endregion
    }
}

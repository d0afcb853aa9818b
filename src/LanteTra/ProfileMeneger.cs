using System;
using System.Collections.Generic;
using System.IO;
using DB;
using DB.Progress;
using LanteTra.Develop;

namespace LanteTra
{
    /// <summary>
    /// The signed-in profile: which sign-in it came from and the folder its save lives in
    /// (persistentDataPath + the sign-in's profile path). ActivateProfile loads that save into the
    /// game; the callback gets ("status", text) while it works and ("loaded", "success" or "failed")
    /// once, at the end.
    /// </summary>
    public static class ProfileMeneger
    {
        public static AuthResult currentAuthentification { get; private set; }

        /// <summary>Null until a profile is activated, and again after Logout.</summary>
        public static string profileDirectory { get; private set; }

        public static void ActivateProfile(AuthResult auth, Action<string, object> callback)
        {
            if (callback == null)
                throw new Exception("callback must be not null");
            if (auth.method == AuthType.none)
            {
                callback("loaded", "failed");
                return;
            }

            currentAuthentification = auth;
            profileDirectory = Path.Combine(UnityEngine.Application.persistentDataPath, auth.profilePath ?? string.Empty);
            Status(callback, "startWindow.profileLoading", "Loading profile");

            GameLoadingResult local;
            try
            {
                GameProgress.SetTargetProfile(auth, profileDirectory);
                local = GameProgress.LoadFromDisk();
                // A save that no longer parses is replaced by the last one that did, if any.
                if (local.result == LoadingResult.error)
                {
                    DevTools.Report("Profile save unreadable, restoring last success", profileDirectory, ReportLevel.warning);
                    GameProgress.RestoreLastSave();
                    local = GameProgress.LoadFromDisk();
                }
                // No save here yet: take the one at the profile's former place, if it has one.
                if (local.result == LoadingResult.notFound && CopyFromAlternativePath(auth))
                    local = GameProgress.LoadFromDisk();
            }
            catch (Exception e)
            {
                DevTools.Report("Profile activation failed", "Message: " + e.Message + "\nStack: " + e.StackTrace, ReportLevel.error);
                callback("loaded", "failed");
                return;
            }

            switch (local.result)
            {
                case LoadingResult.success:
                    Apply(local.progress, callback);
                    break;
                case LoadingResult.notFound:
                    // A new device: the cloud may hold this player's game; otherwise a new game begins.
                    if (Social_Controller.active != null && Social_Controller.active.cloudSaveAllow)
                    {
                        Status(callback, "startWindow.cloudLoading", "Loading cloud save");
                        GameProgress.LoadFromCloud(cloud =>
                        {
                            Apply(cloud.result == LoadingResult.success ? cloud.progress : new Dictionary<string, object>(), callback);
                        });
                    }
                    else
                        Apply(new Dictionary<string, object>(), callback);
                    break;
                default:
                    callback("loaded", "failed");
                    break;
            }
        }

        public static void Logout()
        {
            AuthenticationManager.Logout();
            currentAuthentification = new AuthResult(AuthType.none);
            profileDirectory = null;
        }

        static void Apply(Dictionary<string, object> progress, Action<string, object> callback)
        {
            try
            {
                GameProgress.Parse(progress);
            }
            catch (Exception e)
            {
                DevTools.Report("Profile parsing failed", "Message: " + e.Message + "\nStack: " + e.StackTrace, ReportLevel.error);
                callback("loaded", "failed");
                return;
            }
            callback("loaded", "success");
        }

        static bool CopyFromAlternativePath(AuthResult auth)
        {
            if (string.IsNullOrEmpty(auth.alternativeProfilePath))
                return false;
            string source = Path.Combine(UnityEngine.Application.persistentDataPath, auth.alternativeProfilePath, "progress.sav");
            if (!File.Exists(source))
                return false;
            File.Copy(source, Path.Combine(profileDirectory, "progress.sav"), true);
            return true;
        }

        static void Status(Action<string, object> callback, string key, string fallback)
        {
            callback("status", Localization.GetStringOrNull(key) ?? fallback);
        }
    }
}

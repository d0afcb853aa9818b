// Stand-in for Google Play Games' saved game client: snapshots kept in files under persistentDataPath/GooglePlayGames/SavedGames, with the service's conflict handling.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    /// <summary>
    /// Each saved game is a folder with the current snapshot (current.json + current.bin). A commit
    /// made from metadata opened before the last commit does not overwrite: it is kept beside it as
    /// the unmerged copy (conflict.json + conflict.bin), as the service keeps two heads. The next
    /// open resolves it: automatically by strategy, or through the caller's conflict callback.
    /// </summary>
    internal class LocalSavedGameClient : ISavedGameClient
    {
        private static readonly Regex ValidFilename = new Regex(@"^[a-zA-Z0-9\-._~]{1,100}$");
        private const string Current = "current";
        private const string Conflict = "conflict";

        private readonly PlayGamesPlatform platform;

        internal LocalSavedGameClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        internal class Metadata : ISavedGameMetadata
        {
            internal int version;
            internal bool unmerged;
            internal byte[] data;

            public bool IsOpen { get; internal set; }
            public string Filename { get; internal set; }
            public string Description { get; internal set; }
            public TimeSpan TotalTimePlayed { get; internal set; }
            public DateTime LastModifiedTimestamp { get; internal set; }
        }

        private class Resolver : IConflictResolver
        {
            private readonly Action<ISavedGameMetadata> choose;
            private bool chosen;

            internal Resolver(Action<ISavedGameMetadata> choose)
            {
                this.choose = choose;
            }

            public void ChooseMetadata(ISavedGameMetadata chosenMetadata)
            {
                if (chosen)
                    return;
                chosen = true;
                choose(chosenMetadata);
            }
        }

        #region storage
        private static string FolderOf(string filename)
        {
            string folder = Path.Combine(LocalStore.Folder, "SavedGames", filename);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>The stored snapshot under this name (current or conflict), or null when there is none.</summary>
        private static Metadata Read(string filename, string which)
        {
            string folder = FolderOf(filename);
            string metaPath = Path.Combine(folder, which + ".json");
            if (!File.Exists(metaPath))
                return null;
            Dictionary<string, string> map;
            try
            {
                map = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(metaPath));
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
            if (map == null)
                return null;
            var metadata = new Metadata { Filename = filename, unmerged = which == Conflict };
            string value;
            if (map.TryGetValue("version", out value))
                int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out metadata.version);
            map.TryGetValue("description", out value);
            metadata.Description = value;
            long number;
            if (map.TryGetValue("playedMs", out value) && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                metadata.TotalTimePlayed = TimeSpan.FromMilliseconds(number);
            if (map.TryGetValue("modified", out value) && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                metadata.LastModifiedTimestamp = new DateTime(number, DateTimeKind.Utc);
            string dataPath = Path.Combine(folder, which + ".bin");
            metadata.data = File.Exists(dataPath) ? File.ReadAllBytes(dataPath) : new byte[0];
            return metadata;
        }

        private static void Write(string filename, string which, int version, string description, TimeSpan played, byte[] data)
        {
            string folder = FolderOf(filename);
            var map = new Dictionary<string, string>
            {
                { "version", version.ToString(CultureInfo.InvariantCulture) },
                { "description", description },
                { "playedMs", ((long)played.TotalMilliseconds).ToString(CultureInfo.InvariantCulture) },
                { "modified", DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture) }
            };
            File.WriteAllBytes(Path.Combine(folder, which + ".bin"), data ?? new byte[0]);
            File.WriteAllText(Path.Combine(folder, which + ".json"), System.Text.Json.JsonSerializer.Serialize(map));
        }

        private static void Remove(string filename, string which)
        {
            string folder = FolderOf(filename);
            File.Delete(Path.Combine(folder, which + ".json"));
            File.Delete(Path.Combine(folder, which + ".bin"));
        }

        /// <summary>Makes the chosen copy the current snapshot and drops the other one.</summary>
        private static void Resolve(string filename, Metadata current, Metadata conflict, bool useUnmerged)
        {
            if (useUnmerged)
                Write(filename, Current, Math.Max(current.version, conflict.version) + 1, conflict.Description, conflict.TotalTimePlayed, conflict.data);
            Remove(filename, Conflict);
        }
        #endregion

        #region test controls
        /// <summary>
        /// Test-only: another device commits to this saved game from an older snapshot, which leaves a
        /// conflict for the next open to resolve (or the first snapshot, when there is none yet).
        /// </summary>
        internal static void CommitFromAnotherDevice(string filename, byte[] data, string description, TimeSpan played)
        {
            Metadata current = Read(filename, Current);
            if (current == null)
                Write(filename, Current, 1, description, played, data);
            else
                Write(filename, Conflict, current.version, description, played, data);
        }
        #endregion

        /// <summary>
        /// The source argument is ignored, and every read comes from the local files, whereas the
        /// plugin reads its cache or the network as the DataSource asks.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, Enum source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");
            SavedGameRequestStatus status = CheckOpen(filename);
            if (status != SavedGameRequestStatus.Success)
            {
                callback(status, null);
                return;
            }
            Metadata current = Read(filename, Current);
            Metadata conflict = Read(filename, Conflict);
            if (current != null && conflict != null)
            {
                bool useUnmerged;
                switch (resolutionStrategy)
                {
                    case ConflictResolutionStrategy.UseUnmerged:
                        useUnmerged = true;
                        break;
                    case ConflictResolutionStrategy.UseOriginal:
                        useUnmerged = false;
                        break;
                    // Every strategy other than UseUnmerged and UseOriginal lands here and
                    // compares played time, so a most-recently-saved request also picks by
                    // playtime, where the plugin would compare modification times.
                    default:
                        useUnmerged = conflict.TotalTimePlayed > current.TotalTimePlayed;
                        break;
                }
                Resolve(filename, current, conflict, useUnmerged);
            }
            // The callback runs before this method returns, while the plugin hands its callbacks
            // to the game thread later; code that expects the open to finish after the call
            // returns sees a different order here.
            callback(SavedGameRequestStatus.Success, OpenSnapshot(filename));
        }

        /// <summary>
        /// As with the automatic open, the source is ignored, and both the conflict callback and
        /// the completed callback run inside this call rather than later on the game thread.
        /// </summary>
        public void OpenWithManualConflictResolution(string filename, Enum source, bool prefetchDataOnConflict,
            ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            if (conflictCallback == null)
                throw new ArgumentNullException("conflictCallback");
            if (completedCallback == null)
                throw new ArgumentNullException("completedCallback");
            SavedGameRequestStatus status = CheckOpen(filename);
            if (status != SavedGameRequestStatus.Success)
            {
                completedCallback(status, null);
                return;
            }
            Metadata current = Read(filename, Current);
            Metadata conflict = Read(filename, Conflict);
            if (current == null || conflict == null)
            {
                completedCallback(SavedGameRequestStatus.Success, OpenSnapshot(filename));
                return;
            }
            current.IsOpen = true;
            conflict.IsOpen = true;
            // The open goes on once the caller picks one; until then it waits, as on the service.
            var resolver = new Resolver(chosen =>
            {
                Metadata pick = chosen as Metadata;
                if (pick != current && pick != conflict)
                {
                    completedCallback(SavedGameRequestStatus.BadInputError, null);
                    return;
                }
                Resolve(filename, current, conflict, pick == conflict);
                completedCallback(SavedGameRequestStatus.Success, OpenSnapshot(filename));
            });
            conflictCallback(resolver, current, prefetchDataOnConflict ? current.data : null,
                conflict, prefetchDataOnConflict ? conflict.data : null);
        }

        private SavedGameRequestStatus CheckOpen(string filename)
        {
            if (!platform.IsAuthenticated())
                return SavedGameRequestStatus.AuthenticationError;
            if (filename == null || !ValidFilename.IsMatch(filename))
                return SavedGameRequestStatus.BadInputError;
            return SavedGameRequestStatus.Success;
        }

        /// <summary>The current snapshot opened; a new, empty one (no description) when nothing was committed.</summary>
        private static Metadata OpenSnapshot(string filename)
        {
            Metadata current = Read(filename, Current) ?? new Metadata { Filename = filename, data = new byte[0] };
            current.IsOpen = true;
            return current;
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (completedCallback == null)
                throw new ArgumentNullException("completedCallback");
            Metadata local = metadata as Metadata;
            if (local == null || !local.IsOpen)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            if (!platform.IsAuthenticated())
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            PlayGamesPlatform.Log("saved game " + local.Filename + " read: " + local.data.Length + " bytes, description " + local.Description);
            completedCallback(SavedGameRequestStatus.Success, (byte[])local.data.Clone());
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");
            Metadata local = metadata as Metadata;
            if (local == null || !local.IsOpen || local.unmerged || updatedBinaryData == null)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            if (!platform.IsAuthenticated())
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            string description = updateForMetadata.IsDescriptionUpdated ? updateForMetadata.UpdatedDescription : local.Description;
            TimeSpan played = updateForMetadata.UpdatedPlayedTime ?? local.TotalTimePlayed;
            Metadata current = Read(local.Filename, Current);
            int currentVersion = current == null ? 0 : current.version;
            if (local.version == currentVersion)
                Write(local.Filename, Current, currentVersion + 1, description, played, updatedBinaryData);
            else
                // Opened before someone else's commit: kept as the unmerged copy.
                Write(local.Filename, Conflict, local.version, description, played, updatedBinaryData);
            local.IsOpen = false;
            PlayGamesPlatform.Log("saved game " + local.Filename + " committed: " + updatedBinaryData.Length + " bytes, description " + description);
            Metadata written = local.version == currentVersion ? Read(local.Filename, Current) : Read(local.Filename, Conflict);
            written.IsOpen = false;
            callback(SavedGameRequestStatus.Success, written);
        }
    }
}

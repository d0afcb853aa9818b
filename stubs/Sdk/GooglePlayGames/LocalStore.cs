// Stand-in for Google Play Games' account storage: the signed-in player, achievements and saved games kept in files under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GooglePlayGames
{
    /// <summary>Files of the Play Games stand-in, in persistentDataPath/GooglePlayGames.</summary>
    internal static class LocalStore
    {
        internal static string Folder
        {
            get
            {
                string folder = Path.Combine(UnityEngine.Application.persistentDataPath, "GooglePlayGames");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        internal static string PathOf(string name)
        {
            return Path.Combine(Folder, name);
        }

        internal static Dictionary<string, string> ReadMap(string name)
        {
            string path = PathOf(name);
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            try
            {
                return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                       ?? new Dictionary<string, string>();
            }
            catch (JsonException)
            {
                return new Dictionary<string, string>();
            }
        }

        internal static void WriteMap(string name, Dictionary<string, string> map)
        {
            File.WriteAllText(PathOf(name), JsonSerializer.Serialize(map));
        }
    }
}

/*
 * Holds the player's settings in two value-type groups and reads and writes them as nested JSON.
 * Load passes the "gp" and "audio" sub-objects to each group, and Save writes one object with
 * those same two keys, so a saved string loads back. Loading the audio group also pushes the music
 * and environment volumes into the music and sound managers.
 */
using LanteTra.Common;
using LanteTra.UI;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace DB
{
    public static class Config
    {
        /// <summary>
        /// These are mutable static struct fields, so calling Load on them updates the stored copy
        /// in place.
        /// </summary>
        public static Gameplay gameplay;
        public static Audio audio;

        public static void Load(Dictionary<string, object> json)
        {
            gameplay.Load(json.GetJSON("gp", 10));
            audio.Load(json.GetJSON("audio", 10));
        }
        public static void Save(StringBuilder stream)
        {
            stream.Append('{');
            {
                stream.Append("\"gp\":");
                gameplay.Save(stream);
                stream.Append(",\"audio\":");
                audio.Save(stream);
            }                
            stream.Append('}');
        }

        public struct Gameplay
        {
            public bool useFirstPirson;
            public bool showViewSwitch;

            public void Load(Dictionary<string, object> json)
            {
                // Flags are stored as integers 0 or 1, and any nonzero value reads as true. A
                // missing first-person key means off, while a missing view-switch key means on.
                useFirstPirson = json.GetInt("1prs", 0) != 0;
                showViewSwitch = json.GetInt("camsw", 1) != 0;
            }
            public void Save(StringBuilder stream)
            {
                stream.Append('{');
                stream.Append("\"1prs\":").Append(useFirstPirson ? 1 : 0);
                stream.Append(",\"camsw\":").Append(showViewSwitch ? 1 : 0);
                stream.Append('}');
            }
        }
        public struct Audio
        {
            public float music;
            public float cars;
            public float environment;

            public void Load(Dictionary<string, object> json)
            {
                // Each volume falls back to 1 when its key is absent. The cars volume is kept here
                // but is not pushed to any manager.
                music = json.GetFloat("music", 1);
                cars = json.GetFloat("cars", 1);
                environment = json.GetFloat("env", 1);

                MusicManager.globalVolume = music;
                SoundManager.interfaceVolume = environment;
            }
            public void Save(StringBuilder stream)
            {
                stream.Append('{');
                // Volumes are formatted with the invariant culture so the decimal separator is
                // always a dot in the JSON.
                stream.Append("\"music\":").Append(music.ToString(CultureInfo.InvariantCulture));
                stream.Append(",\"cars\":").Append(cars.ToString(CultureInfo.InvariantCulture));
                stream.Append(",\"env\":").Append(environment.ToString(CultureInfo.InvariantCulture));
                stream.Append('}');
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using LanteTra.Common;
using LanteTra.DataProcess;
using UnityEngine;

namespace DB.Cars
{
    /// <summary>
    /// One concrete car as saved or shipped: which prefab (model) it is, its name, installed
    /// upgrades, styling and settings. It is read from the JSON that Car.ToJSON writes:
    /// {"model":1,"name":"&lt;Base64&gt;","stats":{"drag":[...]},"upgrades":"5","aeroMax":"0",
    ///  "styling":{...},"settings":[{...}]}.
    /// A car instance resource (carsInstance/...) holds such an object, or {"variants":[...]} with
    /// several of them, plus an optional "skill" for the bot that drives it.
    /// </summary>
    public class CarDefenition
    {
        public int model;
        public string name;
        /// <summary>
        /// Installed upgrades, bit n set for upgrade id n.
        /// </summary>
        public ulong upgradesState;
        /// <summary>
        /// Most vinyl layers the car has carried (see Car.aerographyMaxLayers).
        /// </summary>
        public int aeroMex;
        public CarStyling styling;
        public CarSettings[] settings;
        /// <summary>
        /// Last quarter-mile times, oldest first; null when the data has none.
        /// </summary>
        public float[] historyDrag402;

        public CarDefenition()
        {
            styling = new CarStyling();
            styling.wheelModel = 1;
            styling.wheelModel2 = 1;
        }

        public static CarDefenition Parce(string json)
        {
            var root = Json.Parse(json) as Dictionary<string, object>;
            if (root == null)
                throw new Exception("Car definition is not a JSON object");
            return Parce(root);
        }

        public static CarDefenition Parce(Dictionary<string, object> root)
        {
            var result = new CarDefenition();

            result.model = root.GetInt("model", 0);
            // Car.ToJSON writes the name through GameProgress.EscapeString (Base64 of UTF-8).
            result.name = root.ContainsKey("name") ? DB.Progress.GameProgress.UnescapeString(root.GetString("name")) : null;

            // Car.ToJSON writes both numbers as strings; plain numbers are read as well.
            result.upgradesState = ReadUlong(root, "upgrades");
            result.aeroMex = (int)ReadUlong(root, "aeroMax");

            var stats = root.GetJSON("stats", -1);
            if (stats != null)
            {
                var drag = stats.GetArray("drag", -1);
                if (drag != null)
                {
                    result.historyDrag402 = new float[drag.Count];
                    for (int i = 0; i < drag.Count; i++)
                        result.historyDrag402[i] = (float)ReadDouble(drag[i], -1);
                }
            }

            var styling = root.GetJSON("styling", -1);
            if (styling != null)
                result.styling = CarStyling.Parse(styling);

            var settings = root.GetArray("settings", -1);
            if (settings != null && settings.Count > 0)
            {
                result.settings = new CarSettings[settings.Count];
                for (int i = 0; i < settings.Count; i++)
                {
                    var item = new CarSettings();
                    item.ParceJSON(settings.GetJSON(i) ?? new Dictionary<string, object>());
                    result.settings[i] = item;
                }
            }

            return result;
        }

        public static CarDefenition ParceInstanceDefinitionFromResource(string path)
        {
            return ParceInstanceDefinitionFromResource(path, null, -1);
        }

        /// <summary>
        /// Loads a car instance from Assets/Resources/&lt;path&gt;. With a "variants" list, variant
        /// picks one (an index out of range, e.g. -1, picks one at random). A "skill" value is given
        /// to the race member that will drive the car.
        /// </summary>
        public static CarDefenition ParceInstanceDefinitionFromResource(string path, DB.Race.RaceMember member, int variant)
        {
            var asset = Resources.Load<TextAsset>(path);
            if (asset == null)
                throw new Exception("Car instance not found: " + path);

            var root = Json.Parse(asset.text) as Dictionary<string, object>;
            if (root == null)
                throw new Exception("Car instance is not a JSON object: " + path);

            var chosen = root;
            var variants = root.GetArray("variants", -1);
            if (variants != null && variants.Count > 0)
            {
                int index = variant;
                if (index < 0 || index >= variants.Count)
                    index = UnityEngine.Random.Range(0, variants.Count);
                chosen = variants.GetJSON(index);
            }

            var definition = Parce(chosen);

            if (member != null)
            {
                if (chosen.ContainsKey("skill"))
                    member.botSkill = chosen.GetFloat("skill", 0);
                else if (root.ContainsKey("skill"))
                    member.botSkill = root.GetFloat("skill", 0);
            }

            return definition;
        }

        static ulong ReadUlong(Dictionary<string, object> root, string key)
        {
            object value;
            if (!root.TryGetValue(key, out value) || value == null)
                return 0;

            var text = value as string;
            if (text != null)
            {
                ulong parsed;
                return ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
            }

            var number = ReadDouble(value, 0);
            return number <= 0 ? 0 : (ulong)number;
        }

        static double ReadDouble(object value, double byDefault)
        {
            if (value == null)
                return byDefault;

            var text = value as string;
            if (text != null)
            {
                double parsed;
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : byDefault;
            }

            var convertible = value as IConvertible;
            return convertible != null ? convertible.ToDouble(CultureInfo.InvariantCulture) : byDefault;
        }
    }
}

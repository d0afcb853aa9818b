/*
 * Keeps two pieces of saved player metadata, each loaded from a parsed dictionary and written as a
 * JSON object into a shared StringBuilder. The first is a growing float whose tier climbs at fixed
 * thresholds, with a metadata-changed event for each value change and each tier change. The second
 * is a byte array used as a bit set with one bit per game feature; the bit is set once that
 * feature has been referenced. Load must run before the feature bits are read or set, because Load
 * creates the array.
 */
using System.Collections.Generic;
using DB.Events;
using UnityEngine;

using DB.Race;
using LanteTra.Common;

namespace DB.Progress.MetaData
{

    /// <summary>
    /// Tiers only move upward, one step per check, in order. One large AddValue can therefore pass
    /// several tiers in a single call: from 0, adding 30 moves through tier_1 (30 ≥ 3), tier_2 (≥
    /// 10) and tier_3 (≥ 25), but stops short of tier_4 (&lt; 100).
    /// </summary>
    public class LivetimeValue
    {
        private const float tierThreshold_1 = 3.0f;
        private const float tierThreshold_2 = 10.0f;
        private const float tierThreshold_3 = 25.0f;
        private const float tierThreshold_4 = 100.0f;

        public float value {get; private set;}

        public LiveTimeValueTier tier {get; private set;}



        public void AddValue(float valueDelta)
        {
            // The value event is raised before any tier checks, so listeners that read tier in
            // that event still see the old tier.
            value += valueDelta;
            Events.Manager.Metadata_Changed(MetadataValue.livetimeValue);
            if (tier == LiveTimeValueTier.default_type && value >= tierThreshold_1)
            {
                SetTier(LiveTimeValueTier.tier_1);
            }

            if (tier == LiveTimeValueTier.tier_1 && value >= tierThreshold_2)
            {
                SetTier(LiveTimeValueTier.tier_2);
            }

            if (tier == LiveTimeValueTier.tier_2 && value >= tierThreshold_3)
            {
                SetTier(LiveTimeValueTier.tier_3);
            }

            if (tier == LiveTimeValueTier.tier_3 && value >= tierThreshold_4)
            {
                SetTier(LiveTimeValueTier.tier_4);
            }
        }

        private void SetTier(LiveTimeValueTier newTier)
        {
            // Guarding here means the log line and the tier event fire only on a real change.
            if (tier == newTier) return;

            Debug.Log($"Изменили разряд ценности игрока  {tier}->{newTier}");

            tier = newTier;

            Events.Manager.Metadata_Changed(MetadataValue.livetimeValueTier);
        }


        public void Load(Dictionary<string, object> json)
        {
            value = json.GetFloat("value", 0f);

            // The tier is read as stored and is not recomputed from value, so the two are only as
            // consistent as the saved data.
            tier = (LiveTimeValueTier) json.GetInt("tier", 0);
        }

        public void Save(System.Text.StringBuilder stream)
        {
            stream.Append('{');
            // The invariant culture forces a dot as the decimal separator, so the number stays
            // valid JSON under any locale.
            stream.Append("\"value\":").Append(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            stream.Append(",\"tier\":").Append((int)tier);
            stream.Append('}');
        }
    }

    public class FeatureInfo
    {
        /// <summary>
        /// Bit id % 8 of byte id / 8 is set once the feature with that id has been referenced.
        /// Feature ids must stay below 8 × the array length, which is at least 88 after Load.
        /// </summary>
        private byte[] featureFlag;


        public bool NeedReference(GameFeature feature)
        {
            int id = (int)feature;

            // For example, id 13 gives region 1 and offset 5, so the bit checked is 0x20 of the
            // second byte.
            int region = id / 8;
            int offset = id % 8;

            return (featureFlag[region] & (1 << offset)) == 0;
        }

        public void SetRefereced(GameFeature feature)
        {
            int id = (int) feature;

            int region = id / 8;
            int offset = id % 8;

            featureFlag[region] |= (byte)(1 << offset);
        }


        public void Load(Dictionary<string, object> json)
        {
            // A missing key yields null, and FromBase64String throws on both null and malformed
            // text. The catch below turns either case into all-clear flags.
            string flags = json.GetString("flags", null);
            int byteCount = 11;

            try
            {
                featureFlag = System.Convert.FromBase64String(flags);
                // Shorter saved arrays are zero-padded to 11 bytes (88 flags) with their existing
                // bits kept at the front. Longer arrays are kept as they are.
                if (featureFlag.Length < byteCount)
                {
                    byte[] newFlag = new byte[byteCount];
                    System.Buffer.BlockCopy(featureFlag, 0, newFlag, 0, featureFlag.Length);
                    featureFlag = newFlag;
                }
            }
            catch
            {
                featureFlag = new byte[byteCount];
            }
        }

        public void Save(System.Text.StringBuilder stream)
        {
            stream.Append('{');
            // Base64 output has no quotes or backslashes, so it can go between quotes without
            // escaping.
            stream.Append("\"flags\":\"").Append(System.Convert.ToBase64String(featureFlag)).Append("\"");
            stream.Append('}');
        }
    }
}

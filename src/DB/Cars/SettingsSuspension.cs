/*
 * Holds the back and front suspension length, stroke and stiffness as six floats, and converts
 * them to and from a flat JSON object with two-letter keys. ToJSON writes the keys lb, lf, sb, sf,
 * fb and ff, and Parce reads the same six keys back from a parsed dictionary, so the two must be
 * changed together.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using LanteTra.Common;

namespace DB.Cars
{
    public struct SettingsSuspension
    {
        public float lengthBack;
        public float lengthFrwd;
            
        public float strokeBack;
        public float strokeFrwd;
            
        public float stiffnesBack;
        public float stiffnesFrwd;

        /// <summary>
        /// Writes the floats with the invariant culture, so the decimal separator is always a dot
        /// and the JSON parses regardless of the system culture.
        /// </summary>
        public void ToJSON(StringBuilder stream)
        {
            stream.Append('{');
               
            stream.Append("\"lb\":").Append(lengthBack.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"lf\":").Append(lengthFrwd.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"sb\":").Append(strokeBack.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"sf\":").Append(strokeFrwd.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"fb\":").Append(stiffnesBack.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"ff\":").Append(stiffnesFrwd.ToString(CultureInfo.InvariantCulture));

            stream.Append('}');
        }

        /// <summary>
        /// Each field falls back to 0 when its key is absent from root, so an empty dictionary
        /// yields a struct of all zeros.
        /// </summary>
        public static SettingsSuspension Parce(Dictionary<string, object> root)
        {
            return new SettingsSuspension()
                {
                    lengthBack = root.GetFloat("lb", 0.0f),
                    lengthFrwd = root.GetFloat("lf", 0.0f),

                    strokeBack = root.GetFloat("sb", 0.0f),
                    strokeFrwd = root.GetFloat("sf", 0.0f),

                    stiffnesBack = root.GetFloat("fb", 0.0f),
                    stiffnesFrwd = root.GetFloat("ff", 0.0f)
                };
        }
    }
}

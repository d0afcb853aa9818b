using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Cars
{
    /// <summary>
    /// Front and back suspension settings, stored in JSON under two-letter keys.
    /// </summary>
    public struct SettingsSuspension
    {
        public float lengthBack;
        public float lengthFrwd;
            
        public float strokeBack;
        public float strokeFrwd;
            
        public float stiffnesBack;
        public float stiffnesFrwd;

        /// <summary>
        /// Writes the floats with the current culture; a culture with a decimal comma would produce
        /// JSON that does not parse.
        /// </summary>
        public void ToJSON(StringBuilder stream)
        {
            stream.Append('{');
               
            stream.Append("\"lb\":").Append(lengthBack);
            stream.Append(",\"lf\":").Append(lengthFrwd);
            stream.Append(",\"sb\":").Append(strokeBack);
            stream.Append(",\"sf\":").Append(strokeFrwd);
            stream.Append(",\"fb\":").Append(stiffnesBack);
            stream.Append(",\"ff\":").Append(stiffnesFrwd);

            stream.Append('}');
        }

        /// <summary>
        /// A missing key reads as 0, so partial JSON gives zeroed settings instead of an error.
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

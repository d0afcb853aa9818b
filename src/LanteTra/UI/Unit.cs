using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A length of the GUI: a value and its unit. Pixels are the default (new Unit(10) is 10 px);
    /// percent values are in percent of the parent (100 is the whole parent), screenHeight and
    /// screenWidth values are fractions of the screen, uv values fractions of the parent.
    /// value and type are fields, so a font tag can scale a held size in place.
    /// </summary>
    public struct Unit
    {
        public float value;
        public SUnit type;

        public Unit(float value)
        {
            this.value = value;
            this.type = SUnit.pixel;
        }

        public Unit(float value, SUnit type)
        {
            this.value = value;
            this.type = type;
        }

        /// <summary>
        /// The length in screen pixels; parentSize is the parent's length on the same axis, used by
        /// percent and uv values.
        /// </summary>
        public float ToPixels(float parentSize)
        {
            switch (type)
            {
                case SUnit.pixel:
                    return value;
                case SUnit.percent:
                    return value * 0.01f * parentSize;
                case SUnit.uv:
                    return value * parentSize;
                case SUnit.screenHeight:
                    return value * GUI.screenHeight;
                case SUnit.screenWidth:
                    return value * GUI.screenWidth;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Pixels of a unit that needs no parent (percent and uv of a zero parent give 0).
        /// </summary>
        public float ToPixels()
        {
            return ToPixels(0f);
        }

        /// <summary>
        /// A length in screen pixels as a value of the given unit (ToPixels turned round); parentSize
        /// as in ToPixels.
        /// </summary>
        public static Unit FromPixels(float pixels, SUnit type, float parentSize)
        {
            switch (type)
            {
                case SUnit.percent:
                    return new Unit(parentSize != 0f ? pixels * 100f / parentSize : 0f, type);
                case SUnit.uv:
                    return new Unit(parentSize != 0f ? pixels / parentSize : 0f, type);
                case SUnit.screenHeight:
                    return new Unit(pixels / GUI.screenHeight, type);
                case SUnit.screenWidth:
                    return new Unit(pixels / GUI.screenWidth, type);
                default:
                    return new Unit(pixels);
            }
        }

        /// <summary>
        /// A bare number is pixels.
        /// </summary>
        public static implicit operator Unit(float pixels)
        {
            return new Unit(pixels, SUnit.pixel);
        }

        public static Unit operator *(Unit unit, float multiplier)
        {
            return new Unit(unit.value * multiplier, unit.type);
        }

        public static Unit operator +(Unit unit, float add)
        {
            return new Unit(unit.value + add, unit.type);
        }

        public static Unit operator -(Unit unit)
        {
            return new Unit(-unit.value, unit.type);
        }

        public bool Equals(Unit other)
        {
            return value == other.value && type == other.type;
        }

        public override bool Equals(object obj)
        {
            return obj is Unit && Equals((Unit)obj);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode() ^ ((int)type << 24);
        }

        /// <summary>
        /// Parses a style value: "12px", "12" (pixels), "0.05sh", "0.5sw", "50%", "auto".
        /// Answers SUnit.invalid for text that is no length.
        /// </summary>
        public static Unit Parse(string text)
        {
            if (text == null)
                return new Unit(0, SUnit.invalid);
            text = text.Trim();
            if (text == "auto")
                return new Unit(0, SUnit.auto);

            SUnit unitType = SUnit.pixel;
            string number = text;
            if (text.EndsWith("px"))
                number = text.Substring(0, text.Length - 2);
            else if (text.EndsWith("sh"))
            {
                unitType = SUnit.screenHeight;
                number = text.Substring(0, text.Length - 2);
            }
            else if (text.EndsWith("sw"))
            {
                unitType = SUnit.screenWidth;
                number = text.Substring(0, text.Length - 2);
            }
            else if (text.EndsWith("%"))
            {
                unitType = SUnit.percent;
                number = text.Substring(0, text.Length - 1);
            }
            else if (text.EndsWith("uv"))
            {
                unitType = SUnit.uv;
                number = text.Substring(0, text.Length - 2);
            }

            float v;
            if (!float.TryParse(number.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v))
                return new Unit(0, SUnit.invalid);
            return new Unit(v, unitType);
        }

        public override string ToString()
        {
            switch (type)
            {
                case SUnit.percent: return value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "%";
                case SUnit.screenHeight: return value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh";
                case SUnit.screenWidth: return value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "sw";
                case SUnit.uv: return value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "uv";
                case SUnit.auto: return "auto";
                default: return value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "px";
            }
        }
    }
}

using System.Globalization;

namespace LanteTra.Common
{
    /// <summary>
    /// "bottom:0.25sh;center:{0}sh;".format(offset): string.Format with the invariant culture, so
    /// the numbers of a style text keep their decimal point whatever the device's language.
    /// </summary>
    public static class StringExtension
    {
        public static string format(this string text, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, text, args);
        }
    }
}

/*
 * Extension methods that wrap a number in a Unit of one fixed SUnit kind: screen height, pixel or
 * percent. Each kind has several spellings for int and float, and SH also takes a double. Each
 * call only builds a new Unit and does no scaling of its own.
 */
namespace LanteTra.UI
{
    /// <summary>
    /// Number helpers for lengths: 0.05f.sh() (or .ScreenHeight(), .screenHeight(), .SH()) is 5% of the screen height,
    /// 4.px() (or .Unit()) four pixels, 100.percent() (or .Percent()) the whole parent.
    /// </summary>
    public static class UnitExtension
    {
        /// <summary>
        /// sh takes a fraction of the screen height, so 0.05 is 5%.
        /// </summary>
        public static Unit sh(this float value)
        {
            return new Unit(value, SUnit.screenHeight);
        }

        public static Unit ScreenHeight(this float value)
        {
            return new Unit(value, SUnit.screenHeight);
        }

        public static Unit screenHeight(this float value)
        {
            return new Unit(value, SUnit.screenHeight);
        }

        public static Unit SH(this float value)
        {
            return new Unit(value, SUnit.screenHeight);
        }

        public static Unit px(this float value)
        {
            // px and Unit() give the same pixel kind.
            return new Unit(value, SUnit.pixel);
        }

        public static Unit percent(this float value)
        {
            // percent takes the value as written, so the class comment uses 100 for the whole
            // parent. This differs from sh, which takes a fraction such as 0.05.
            return new Unit(value, SUnit.percent);
        }

        /// <summary>
        /// Pixels: 0.Unit().
        /// </summary>
        public static LanteTra.UI.Unit Unit(this int value)
        {
            return new LanteTra.UI.Unit(value, SUnit.pixel);
        }

        public static LanteTra.UI.Unit Unit(this float value)
        {
            return new LanteTra.UI.Unit(value, SUnit.pixel);
        }

        public static Unit Percent(this float value)
        {
            return new Unit(value, SUnit.percent);
        }

        public static Unit Percent(this int value)
        {
            return new Unit(value, SUnit.percent);
        }

        public static Unit sh(this int value)
        {
            return new Unit(value, SUnit.screenHeight);
        }

        public static Unit ScreenHeight(this int value)
        {
            return new Unit(value, SUnit.screenHeight);
        }

        public static Unit screenHeight(this int value)
        {
            return new Unit(value, SUnit.screenHeight);
        }

        public static Unit SH(this int value)
        {
            return new Unit(value, SUnit.screenHeight);
        }

        public static Unit SH(this double value)
        {
            // The double is narrowed to float, so any precision beyond float is lost.
            return new Unit((float)value, SUnit.screenHeight);
        }

        public static Unit px(this int value)
        {
            return new Unit(value, SUnit.pixel);
        }

        public static Unit percent(this int value)
        {
            return new Unit(value, SUnit.percent);
        }
    }
}

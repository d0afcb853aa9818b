namespace LanteTra
{
    /// <summary>
    /// Shared service values. timer holds time spans in seconds, for arithmetic with
    /// Application.localTime.
    /// </summary>
    public static class Services
    {
        public sealed class TimeSpans
        {
            public readonly int _1second = 1;
            public readonly int _1minute = 60;
            public readonly int _1hour = 60 * 60;
            public readonly int _1day = 24 * 60 * 60;
            public readonly int _1week = 7 * 24 * 60 * 60;
        }

        public static readonly TimeSpans timer = new TimeSpans();
    }
}

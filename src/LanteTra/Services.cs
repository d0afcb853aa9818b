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
            public readonly int _1hour = 60 * 60;
            public readonly int _1day = 24 * 60 * 60;
        }

        public static readonly TimeSpans timer = new TimeSpans();
    }
}

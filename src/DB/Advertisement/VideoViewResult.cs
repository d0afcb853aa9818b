namespace DB.Advertisement
{
    /// <summary>
    /// How a rewarded video ended. Only a video watched to the end earns the reward; success is the
    /// same value as finished.
    /// </summary>
    public enum VideoViewResult
    {
        finished = 0,
        success = finished,
        skipped = 1,
        failed = 2
    }
}

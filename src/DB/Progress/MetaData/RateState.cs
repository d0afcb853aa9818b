using System;

namespace DB.Progress.MetaData
{
    /// <summary>
    /// blocked is 0 and is the default rate state.
    /// </summary>
    public enum RateState
    {
        blocked,
        inProgress,
        rated,
        no,
        // The state of a save with none: asking for a rating is not available yet.
        requestIsNotAvailable = blocked
    }
}

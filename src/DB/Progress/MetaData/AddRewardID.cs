namespace DB.Progress.MetaData
{
    /// <summary>
    /// An extra reward step a race can carry after its cards ("type" in the data); none, the
    /// default, for a race without one.
    /// </summary>
    public enum AddRewardID
    {
        none = 0,
        openRegion = 1
    }
}

namespace LanteTra
{
    /// <summary>
    /// Answer of a cloud save load request. success, sucess and loaded are one value: the saved
    /// game was loaded.
    /// </summary>
    public enum CloudSaveRequestResult
    {
        success = 0,
        sucess = success,
        loaded = success,
        nothingToLoad = 1,
        cloudSaveUnavailable = 2
    }
}

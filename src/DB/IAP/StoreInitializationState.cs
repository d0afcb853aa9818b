/*
 * Store setup is inProgress (0, the default), success or failed.
 */
namespace DB.IAP
{
    public enum StoreInitializationState
    {
        inProgress,
        success,
        failed
    }
}

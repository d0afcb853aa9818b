/*
 * Three cloud synchronization states: updatingCloudData, waitConflictResolve and upToDate.
 */
namespace DB.Environments
{
    public enum CloudSincrinizationState
    {
        updatingCloudData,
        waitConflictResolve,
        upToDate
    }
}

namespace DB.GUI.Garage
{
    /// <summary>
    /// Outcome of the social controller's cloud save routine as the garage reads it: the routine
    /// succeeded once it has come back to idle, with no load or save left running.
    /// </summary>
    public static class CloudSaveRoutineResult
    {
        public const CloudSaveRoutine sucess = CloudSaveRoutine.idle;
    }
}

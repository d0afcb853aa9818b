namespace LanteTra.Common
{
    /// <summary>
    /// Rev limit of the engine in RPM (prefab "drvCO.cutoff").
    /// </summary>
    public struct DriveCutout
    {
        public int rpm;
    }
}

namespace DB.Physic.Car
{
    /// <summary>
    /// Which car parameters an installed upgrade changes (UpgradeDesc.affectMask, "affect" in the
    /// prefab data): wheels rebuild the wheel models, other refreshes the rest.
    /// </summary>
    [System.Flags]
    public enum ParamsChangedMask
    {
        none = 0,
        wheels = 1 << 0,
        suspension = 1 << 1,
        other = 1 << 2
    }
}

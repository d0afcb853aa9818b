namespace DB.Cars.Effects
{
    /// <summary>
    /// disabled is 0, so a BlowoffID field left at its default value reads as disabled.
    /// </summary>
    public enum BlowoffID
    {
        disabled,
        standart,

        /// <summary>
        /// No blowoff valve; the same value as disabled.
        /// </summary>
        none = disabled
    }
}

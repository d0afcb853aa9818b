/*
 * Settings action icons; the vinyl editor has its own ActionIconType.
 */
namespace DB.GUI.Garage.Settings
{
    public enum ActionIconType
    {
        revert,
        apply,
        byDefault,
        testdrive,
        presets
    }
}

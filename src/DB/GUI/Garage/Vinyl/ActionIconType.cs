/*
 * Nine vinyl editor action icons, separate from the settings ActionIconType.
 */
namespace DB.GUI.Garage.Vinyl
{
    public enum ActionIconType
    {
        save,
        revert,
        clear,
        apply,
        clone,
        remove,
        basket,
        moveUp,
        moveDown
    }
}

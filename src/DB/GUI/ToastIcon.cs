/*
 * Five toast icons, from upgrades to resource, numbered 0 to 4.
 */
namespace DB.GUI
{
    public enum ToastIcon
    {
        upgrades,
        skills,
        quest,
        chests,
        resource
    }
}

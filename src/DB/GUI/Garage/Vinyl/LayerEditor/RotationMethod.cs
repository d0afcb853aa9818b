/*
 * Three layer rotation modes: continued (0), discret or locked.
 */
namespace DB.GUI.Garage.Vinyl.LayerEditor
{
    public enum RotationMethod
    {
        continued,
        discret,
        locked
    }
}

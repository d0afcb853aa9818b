/*
 * Four layer scale modes; proportional is 0, so it is the default.
 */
namespace DB.GUI.Garage.Vinyl.LayerEditor
{
    public enum ScaleMethod
    {
        proportional,
        horizontal,
        vertical,
        locked
    }
}

/*
 * Two progress colors; blue is 0, so it is the default.
 */
namespace DB.GUI.Garage.Settings
{
    public enum ProgressColor
    {
        blue,
        green
    }
}

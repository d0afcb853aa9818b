/*
 * Drag race modes: classic (0, the default), expert or rollon.
 */
namespace DB.Race.Drag
{
    public enum DragRaceMode
    {
        classic,
        expert,
        rollon
    }
}

using DB.GUI.Garage;

namespace DB.Events
{
    /// <summary>
    /// The garage switched to another toolkit (main menu, tuning, paint...).
    /// </summary>
    public class Garage_ToolkitChanged : GameEvent
    {
        public readonly Toolkit toolkit;
        public Garage_ToolkitChanged(Toolkit toolkit)
        {
            this.toolkit = toolkit;
        }
    }
}

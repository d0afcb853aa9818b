/*
 * Hands a BeginRaceWindow to receivers of this GameEvent; the constructor stores the window
 * exactly as passed in.
 */
using DB.GUI.CityMap;

namespace DB.Events
{
    public class MapView_RaceWindowOpened : GameEvent
    {
        public readonly BeginRaceWindow window;
        public MapView_RaceWindowOpened(BeginRaceWindow window)
        {
            this.window = window;
        }
    }
}

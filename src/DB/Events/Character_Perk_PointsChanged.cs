/*
 * Packages a PerkPointsState as this GameEvent's payload; the field is assigned only in the
 * constructor and cannot be reassigned afterwards.
 */
using DB.Progress;

namespace DB.Events
{
    public class Character_Perk_PointsChanged : GameEvent
    {
        public readonly PerkPointsState points;
        public Character_Perk_PointsChanged(PerkPointsState points)
        {
            this.points = points;
        }
    }
}

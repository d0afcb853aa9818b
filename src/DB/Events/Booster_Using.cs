using DB.Boosters;

namespace DB.Events
{
    /// <summary>
    /// A booster is being used by a race member.
    /// </summary>
    public class Booster_Using : GameEvent
    {
        public readonly Booster booster;
        public readonly DB.Race.RaceMember member;
        public Booster_Using(Booster booster, DB.Race.RaceMember member)
        {
            this.booster = booster;
            this.member = member;
        }
    }
}

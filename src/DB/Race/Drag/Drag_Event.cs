/*
 * A drag race for event activities. Member registration and environment setup both forward to
 * Drag_Base unchanged.
 */
namespace DB.Race.Drag
{
    using DB.Activty.Events;
    using DB.Activty;
    using DB.Environments;
    using DB.Race;

    public class Drag_Event : Drag_Base
    {
        public Drag_Event(EventActivity activity, Region region) : base(activity)
        {
        }

        public override void RegisterMember(RaceMember member, bool controllerByPlayer)
        {
            base.RegisterMember(member, controllerByPlayer);
        }

        public override void SetEnvironment(DB.Environments.Race environment)
        {
            base.SetEnvironment(environment);
        }
    }
}

/*
 * A drag race created from a boss activity. It keeps that activity and passes environment setup
 * straight to the base.
 */
namespace DB.Race.Drag
{
    using DB.Activty;
    using DB.Environments;
    using DB.Race;

    public class Drag_Boss : Drag_Base
    {
        private Activity_Boss bossActivity;

        public Drag_Boss(Activity_Boss activity, Region region) : base(activity)
        {
            this.bossActivity = activity;
        }

        public override void SetEnvironment(DB.Environments.Race environment)
        {
            base.SetEnvironment(environment);
        }
    }
}

/*
 * A drag race for random activities that forwards environment setup to Drag_Base.
 */
namespace DB.Race.Drag
{
    using DB.Activty;
    using DB.Environments;
    using DB.Race;

    public class Drag_Random : Drag_Base
    {
        public Drag_Random(Activity_Random activity, Region region) : base(activity)
        {
        }

        public override void SetEnvironment(DB.Environments.Race environment)
        {
            base.SetEnvironment(environment);
        }
    }
}

/*
 * A drag race for quests. It turns off user control in the constructor and otherwise defers to
 * Drag_Base.
 */
namespace DB.Race.Drag
{
    using DB.Activty;
    using DB.Environments;
    using DB.Race;

    public class Drag_Quest : Drag_Base
    {
        public Drag_Quest(Activity activity) : base(activity)
        {
            base.enableUserControl = false;
        }

        public override void SetEnvironment(DB.Environments.Race environment)
        {
            base.SetEnvironment(environment);
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
        }
    }
}

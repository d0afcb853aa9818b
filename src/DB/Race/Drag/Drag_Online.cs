/*
 * A drag race for online activities. It keeps the activity and overrides EndHeating with an empty
 * body.
 */
namespace DB.Race.Drag
{
    using DB.Activty;
    using DB.Environments;
    using DB.Race;

    public class Drag_Online : Drag_Base
    {
        public readonly Activity_Online onlineActivity;

        public Drag_Online(Activity_Online activity) : base(activity)
        {
            this.onlineActivity = activity;
        }

        /// <summary>
        /// The body is empty, so calling EndHeating here never moves the race to tireHeatingEnded.
        /// </summary>
        public override void EndHeating()
        {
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

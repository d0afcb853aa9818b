/*
 * Completes the step when the manager reports a wheel change on a car. BindEvents and UnbindEvents
 * add and remove the Manager.onCarWheelChanged handler, each after the base call.
 */
using DB.Events;
using LanteTra;
using LanteTra.Common;

namespace DB.Progress.Quests.Steps.Car
{
    public class ChangeWhells : SingleStep
    {
        public ChangeWhells(Quest quest,int skipPrice): base(quest, skipPrice)
        {
            className = "ChangeWhells";
            name = Localization.GetFormatetString("quest.step.name.carWheels");
        }
        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onCarWheelChanged += WheelChanged;
        }
        void WheelChanged(Cars_WheelApplayed obj)
        {
            // Once complited is set, later wheel events return here without calling Complited
            // again.
            if (complited)
            {
                return;
            }
            Complited(false);
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onCarWheelChanged -= WheelChanged;
        }
    }
}

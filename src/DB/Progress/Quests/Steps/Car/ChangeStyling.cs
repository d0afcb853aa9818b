/*
 * Completes the step when the manager reports a styling change applied to a car. BindEvents and
 * UnbindEvents add and remove the Manager.onCarStylingChanged handler, each after the base call.
 */
using DB.Events;
using LanteTra;
using LanteTra.Common;

namespace DB.Progress.Quests.Steps.Car
{
    public class ChangeStyling : SingleStep
    {
        public ChangeStyling(Quest quest,int skipPrice): base(quest, skipPrice)
        {
            
            className = "ChangeStyling";
            name = Localization.GetFormatetString("quest.step.name.carStyling");
        }
        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onCarStylingChanged += StylingChanged;
        }
        void StylingChanged(Cars_StylingApplayed evnt)
        {
            // Once complited is set, later styling events return here and never call Complited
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
            Manager.onCarStylingChanged -= StylingChanged;
        }
    }
}

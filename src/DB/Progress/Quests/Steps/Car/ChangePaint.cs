/*
 * Completes the step when the manager reports paint applied to a car. The subscription to
 * Manager.onCarPaintChanged is added in BindEvents and removed in UnbindEvents, each after the
 * base call.
 */
using LanteTra;
using System;
using DB.Events;
using LanteTra.Common;
namespace DB.Progress.Quests.Steps.Car
{
    public class ChangePaint : SingleStep
    {
        public ChangePaint(Quest quest,int skipPrice): base(quest, skipPrice)
        {
            className = "ChangePaint";
            name = Localization.GetFormatetString("quest.step.name.carPainting");
        }
        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onCarPaintChanged += CarPaintChanged; ;
        }
        void CarPaintChanged(Cars_PaintApplayed evnt)
        {
            // Once the step's complited flag is set, later paint events return early and do not
            // call Complited again.
            if (complited)
            {
                return;
            }
            Complited(false);
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onCarPaintChanged -= CarPaintChanged;
        }
    }
}

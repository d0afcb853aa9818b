/*
 * Full-screen dark window that lists five employee slots for one vacancy. It stores itself in
 * current so that a Slot can close it after a successful appointment. It pushes an escape action
 * that closes it and also closes when the server connection breaks. Close defers Remove until
 * after the current update, and Remove pops the escape action and unhooks the connection event.
 */
using DB.Online;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Online.Employee
{
    public class TeamSelectWindow : TexturedRect
    {
        private readonly int vacancyIndex;
        public static TeamSelectWindow current;

        public TeamSelectWindow(int vacancyIndex)
        {
            this.vacancyIndex = vacancyIndex;
            // Static, so the most recently opened window replaces any earlier one here.
            current = this;
            
            BaseInit();
            CreateEmployeeSlots();
            BindEvents();
            
            Environment.current.PushEscapeAction(() =>
                                                 {
                                                     Close();
                                                     return false;
                                                 });
        }

        private void BindEvents()
        {
            ServerConnection.onConenctionBroken += ConnectionBroken;
        }

        private void UnbindEvents()
        {
            ServerConnection.onConenctionBroken -= ConnectionBroken;
        }

        private void ConnectionBroken()
        {
            Close();
        }

        private void CreateEmployeeSlots()
        {
            float sh = LanteTra.UI.GUI.screenHeight;
            // Example at 1080 pixels: the first slot's top is 135 and each next slot is 178 lower,
            // so the fifth starts at 847.
            int contantX = (int) (sh * 0.125f + 0.5f);
            int stepY = (int) (sh * 0.1644f + 0.5f);
            
            // Must run before the slots are built, because Slot, Content and BuyPanel all read
            // these sizes.
            DB.GUI.Garage.Online.Employee.Slot.CalculateSizes();

            for (int i = 0; i < 5; i++)
            {
                // Employee ids 1 to 5 come from casting i + 1.
                Slot es = new Slot((EmployeeID) (i + 1), vacancyIndex);
                es.top = new Unit( stepY * i + contantX);
                es.AppendTo(this);
            }
        }

        private void BaseInit()
        {
            Style("width:100%;height:100%;color:#000d;z-index:100;").AppendToRoot();
        }

        public void Close()
        {
            // Deferred so that removal does not happen inside the update or event handler that
            // called Close.
            Application.ExecuteAfterUpdate(Remove);
        }
        
        public override void Remove()
        {
            Environment.current.PopEscapeAction();
            UnbindEvents();
            base.Remove();
        }
    }
}

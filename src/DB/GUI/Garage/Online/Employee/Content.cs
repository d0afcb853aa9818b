/*
 * Draws the text area of an employee slot: a gradient title and a grey description over the slot
 * background sprite, both looked up by the employee's numeric id. Slot calls UpdateState whenever
 * the employee's state changes, and only the title colours react to it: blue-white when the
 * employee is not available, green when hired or available.
 */
using DB.Online;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Rect = UnityEngine.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Online.Employee
{
    public class Content : TexturedRect 
    {
        private readonly EmployeeID employeeID;
        private Label               titleLabel;
        private Atlas               atlasOnline;

        public Content(EmployeeID employeeID)
        {
            this.employeeID = employeeID;
            BaseInit();
            CreateDescription();
        }

        private void CreateDescription()
        {
            // Localization keys are built from the numeric id; for example, employee id 3 reads
            // "online.employee.3.title" and "online.employee.3.desc".
            titleLabel = new Label(new ScreenHeight(0.06f), Font.TextAlign.left, Font.TextVAlign.top)
                .SetText(Localization.GetString("online.employee." + (int) employeeID + ".title"))
                .SetColorFilling(Color.white, new Color(0.6f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient)
                .Style("width:100%;height:0.06sh;left:0.03sh;")
                .AppendTo(this) as Label;
            
             new Label(new ScreenHeight(0.04f), Font.TextAlign.left, Font.TextVAlign.top)
                .SetText(Localization.GetString("online.employee." + (int) employeeID + ".desc"))
                .Style("width:100%;height:0.06sh;left:0.03sh;top:0.075sh;color:#ccc;")
                .AppendTo(this);
        }

        private void BaseInit()
        {
            atlasOnline = Atlas.Get("online");
            
            SetSprite(atlasOnline["employee.slot.background"], SpriteSetMode.textureOnly);
            Style("width:100%;height:100%;");
            // The third inset adds Slot.buttonWidth to two borders, leaving room for the button
            // anchored at the slot's right edge; Slot.CalculateSizes must already have run.
            pixelSizeCorrect = new StyleRect(Slot.containerBorder + Slot.containerBorder + Slot.contantHeight
                , Slot.containerBorder
                , Slot.containerBorder + Slot.containerBorder + Slot.buttonWidth
                , Slot.containerBorder);
        }

        internal void UpdateState(SlotState currentState)
        {
            switch (currentState)
            {
                case SlotState.notAvailable:
                    // Uses the same blue-white gradient set at creation, restoring it when the
                    // slot goes back to notAvailable.
                    titleLabel.SetColorFilling(Color.white, new Color(0.6f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient);
                    break;
                case SlotState.hired:
                case SlotState.available:
                    titleLabel.SetColorFilling(new Color(0.767f, 0.875f, 0.608f), new Color(0.224f, 0.71f, 0.29f), Font.FontColorFilling.verticalGradient);
                    break;
            }
        }
    }

}

/*
 * Shared-style buy button that takes its label from the "wheels.action.buy" string and has a fixed
 * size of 0.235 by 0.075 screen heights.
 */
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Wheels
{
    public class InstallButton : ButtonShared
    {
        public InstallButton(System.Action tapAction) : base(string.Empty, tapAction)
        {
            SetLabelText(LanteTra.Localization.GetString("wheels.action.buy"));
            label.SetFontSize(new Unit(0.045f, SUnit.screenHeight))
                .Style("top:0.008sh;");

            base.width = new Unit(0.235f, SUnit.screenHeight);
            base.height = new Unit(0.075f, SUnit.screenHeight);

        }
    }
}

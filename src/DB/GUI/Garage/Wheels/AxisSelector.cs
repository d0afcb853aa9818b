/*
 * Provides two tappable rows for picking a wheel axis: row 0 at the top and row 1 at the bottom.
 * Each row holds an icon, an arrow and a hidden cross, in that child order. SetAxis tints the
 * chosen row and UpdateSlotChanging shows the crosses, and both reach these children by position,
 * so the append order must not change.
 */
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using DB.Progress.Collections;
using DB.Cars;

namespace DB.GUI.Garage.Wheels
{
    public class AxisSelector : Rect
    {
        public event System.Action<int> onChange;

        Element[] axis;
        Atlas atlas;

        int selectedAxis = -1;
        Car car;

        public AxisSelector(Car car)
        {
            this.car = car;
            style = "width:0.2sh;height:0.26sh;top:0.28sh;";

            atlas = Atlas.Get("wheels");

            axis = new Element[2];
            for (int i = 0; i < 2; i++)
            {
                int index = i;

                Element a = new Rect()
                    .Style("width:100%;height:0.125sh;color:#fff1;").OnTap((s, e) =>
                    {
                        SetAxis(index, true);
                    })
                    .AppendTo(this);

                Element aa = new TexturedRect()
                    .SetSprite(atlas["slot.icon"])
                    .Style("center:0px;middle:0px;")
                    .AppendTo(a);

                TexturedRect arrow = new TexturedRect()
                    .Style("middle:0px;")
                    .AppendTo(a) as TexturedRect;

                // The cross is the third child, shown by UpdateSlotChanging when that axis has a
                // pending wheel model.
                TexturedRect cross = new TexturedRect()
                    .Style("right:0px;top:0px;width:0.03sh;height:0.03sh;")
                    .AppendTo(a)
                    .Hide() as TexturedRect;

                if (i == 1)
                {
                    // Row 1 anchors to the bottom and uses a mirrored arrow on the right; row 0
                    // keeps the plain arrow on the left.
                    a.bottom = 0.Unit();
                    arrow.SetSprite(atlas["slot.arrow"].FlopU())
                        .right = 0.0302f.ScreenHeight();
                }
                else
                {
                    arrow.SetSprite(atlas["slot.arrow"])
                        .left = 0.0302f.ScreenHeight();
                }

                axis[i] = a;
            }
        }

        public void SetAxis(int axis, bool raceEvent = false)
        {
            if (selectedAxis == axis)
                return;

            if (selectedAxis != -1)
            {
                // Only the icon and arrow are tinted. The previous row returns to white before the
                // new one turns #faa.
                this.axis[selectedAxis].firstChild.Style("color:#fff;").nextElement.Style("color:#fff;");
            }

            this.axis[axis].firstChild.Style("color:#faa;").nextElement.Style("color:#faa;");

            selectedAxis = axis;

            // Programmatic calls leave this false so only taps raise onChange.
            if (raceEvent)
            {
                if (onChange != null) onChange(axis);
            }
        }

        public void UpdateSlotChanging()
        {
            // Row 0 follows wheel2_model_tmp and row 1 follows wheel_model_tmp; -1 hides the
            // cross.
            if (car.wheel2_model_tmp == -1)
            {
                axis[0].firstChild.nextElement.nextElement.Hide();
            }
            else
            {
                axis[0].firstChild.nextElement.nextElement.Show();
            }

            if (car.wheel_model_tmp == -1)
            {
                axis[1].firstChild.nextElement.nextElement.Hide();
            }
            else
            {
                axis[1].firstChild.nextElement.nextElement.Show();
            }
        }
    }
}

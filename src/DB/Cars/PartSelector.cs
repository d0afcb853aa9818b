/*
 * Builds a row of three part buttons for painting (body, wheels and second wheels) centred near
 * the top of the screen. A tap calls SelectPart, which greys every button but the chosen one and
 * raises onPartChanged with its index. SelectPart can also be called from code, and it raises the
 * event even when that part is already selected. UpdateSlotChanging reads the selected car's
 * temporary paints and shows a small yellow mark on each part with a pending preview. Remove drops
 * all subscribers before the base removal.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

using Rect = LanteTra.UI.Rect;

namespace DB.Cars
{
    /// <summary>
    /// The three parts the paint tool can paint: 0 body, 1 wheels, 2 second wheels. Tapping one
    /// raises onPartChanged; a part with an unapplied preview is marked.
    /// </summary>
    public class PartSelector : Rect
    {
        public event Action<int> onPartChanged;

        static readonly string[] partNames = { "painting.part.body", "painting.part.wheels", "painting.part.wheels2" };

        readonly Element[] buttons = new Element[3];
        readonly Element[] changedMarks = new Element[3];
        int selectedPart;

        public PartSelector()
        {
            Style("width:0.5sh;height:0.08sh;center:0px;top:0.24sh;");
            SetName("PartSelector");
            AppendToRoot();

            for (int i = 0; i < buttons.Length; i++)
            {
                // A per-iteration copy, so each tap closure keeps its own part number instead of
                // the final value of i.
                int part = i;
                // Centres fall at -0.17, 0 and 0.17 screen heights for i = 0, 1 and 2; the
                // invariant culture keeps a point as the decimal separator in the style string.
                buttons[i] = new Rect()
                    .Style("width:0.15sh;height:0.07sh;top:0px;center:" + ((i - 1) * 0.17f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;")
                    .SetName(Localization.GetString(partNames[i]))
                    .AppendTo(this);
                buttons[i].OnTap((element, evnt) => SelectPart(part));

                changedMarks[i] = new Rect()
                    .Style("width:0.02sh;height:0.02sh;top:0px;right:0px;")
                    .SetName("changed")
                    .AppendTo(buttons[i]);
                changedMarks[i].color = new Color(1f, 0.8f, 0.1f);
                changedMarks[i].Hide();
            }
            UpdateSelection();
        }

        public int selected { get { return selectedPart; } }

        public void SelectPart(int part)
        {
            // Out-of-range indices are ignored, leaving the selection and the listeners untouched.
            if (part < 0 || part >= buttons.Length)
                return;
            selectedPart = part;
            UpdateSelection();
            if (onPartChanged != null)
                onPartChanged(part);
        }

        /// <summary>
        /// Marks the parts of the selected car whose paint has a preview not applied yet.
        /// </summary>
        public void UpdateSlotChanging()
        {
            var car = Car.selected;
            // With no selected car every entry is false, so all marks get hidden.
            bool[] changed =
            {
                car != null && car.paint_Body_Temporary != null,
                car != null && car.paint_Wheel_Temporary != null,
                car != null && car.paint_Wheel2_Temporary != null,
            };
            for (int i = 0; i < changedMarks.Length; i++)
            {
                if (changed[i])
                    changedMarks[i].Show();
                else
                    changedMarks[i].Hide();
            }
        }

        void UpdateSelection()
        {
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].color = i == selectedPart ? Color.white : new Color(0.5f, 0.5f, 0.5f);
        }

        public override void Remove()
        {
            onPartChanged = null;
            base.Remove();
        }
    }
}

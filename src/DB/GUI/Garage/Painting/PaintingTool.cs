/*
 * Garage toolkit for repainting the selected car, with part index 0 for the body and 1 and 2 for
 * the two wheel slots. Three switchers are linked through events: a part change reloads the type
 * and paint set, a type change reloads the paint set, a previewed paint is stored on the car as a
 * temporary, and an applied paint is committed and progress saved. Leaving is refused while any
 * temporary paint is pending; deactivation rolls back the previews and saves. Remove unsubscribes
 * the handlers, clears current and unlocks the temporarily locked atlas.
 */
using System;
using LanteTra;
using UnityEngine;
using DB.GUI.Controlers;
using DB.Cars;
using LanteTra.UI;
using LanteTra.Table;
using DB.Physic.Car.Slots;
using DB.GUI.Slideable;
using DB.Progress;
// using DB.Shared.GUI; (no such namespace in this version)

namespace DB.GUI.Garage.Painting
{
    using Cars = DB.Cars;
    public class PaintingTool : Toolkit
    {
        public static PaintingTool current;


        public readonly PaintTypeSwitched typeSwitcher;
        public readonly PaintSwitcher paintSwitcher;
        public readonly PartSelector partSwitcher;


        private int selectedPart = 0;

        public PaintingTool() : base()
        {
            current = this;

            // Locked under the key "painting" and released in Remove with the same key.
            var atlas = Atlas.LockTemporary("texture/gui/atlas/painting/", "painting");

            var paint = Cars.Car.selected.paint_Body;

            partSwitcher = new PartSelector();
            paintSwitcher = new PaintSwitcher();
            typeSwitcher = new PaintTypeSwitched();

            // Runs after all three switchers exist but before the handlers are subscribed, so the
            // initial body selection raises no events back into this class.
            PartChange(0);

            typeSwitcher.onPaintPartitionChanged += PaintTypeChanged;

            paintSwitcher.onPaintChanged += PaintChanged;
            paintSwitcher.onPaintAplayed += PaintApplayed;

            partSwitcher.onPartChanged += PartChange;
        }

        public void PartChange(int partIndex)
        {
            selectedPart = partIndex;

            var paint = activePaint;
            typeSwitcher.ChangePartition(paint.paintPartition);
            // activePaint prefers the pending preview, so switching back to a part shows its
            // unsaved choice rather than the committed one.
            paintSwitcher.ChangePaintSet(paint.paintPartition, paint.sample);
        }

        public void PaintTypeChanged(PaintPartition type)
        {
            paintSwitcher.ChangePaintSet(type, -1);
        }

        public void PaintChanged(Paint paint)
        {
            switch (selectedPart)
            {
                // Choosing the paint whose sample matches the committed one rolls back the preview
                // instead of storing an equal temporary, which keeps TryDeactivate from blocking.
                // Otherwise a clone from paint.Clone() becomes the temporary.
                case 0: if (paint.sample == Cars.Car.selected.paint_Body.sample) { Cars.Car.selected.RolebackPaintBody(); } else
                   { Cars.Car.selected.paint_Body_Temporary = paint.Clone(); }
                    break;

                case 1: if (paint.sample == Cars.Car.selected.paint_Wheel.sample) { Cars.Car.selected.RolebackPaintWheel(); } else
                    { Cars.Car.selected.paint_Wheel_Temporary = paint.Clone(); }
                    break;

                case 2: if (paint.sample == Cars.Car.selected.paint_Wheel2.sample) { Cars.Car.selected.RolebackPaintWheel2(); } else
                    { Cars.Car.selected.paint_Wheel2_Temporary = paint.Clone(); }
                    break;
            }
            partSwitcher.UpdateSlotChanging();
        }


        /// <summary>
        /// The applied paint is assigned as given, without Clone, and is then committed. Progress
        /// is saved after the slot indicators are refreshed.
        /// </summary>
        public void PaintApplayed(Paint paint)
        {
            switch (selectedPart)
            {
                case 0: Cars.Car.selected.paint_Body_Temporary = paint;
                    Cars.Car.selected.ApplayPaintBody();
                    break;

                case 1: Cars.Car.selected.paint_Wheel_Temporary = paint;
                    Cars.Car.selected.ApplayPaintWheel();
                    break;

                case 2: Cars.Car.selected.paint_Wheel2_Temporary = paint;
                    Cars.Car.selected.ApplayPaintWheel2();
                    break;
            }
            partSwitcher.UpdateSlotChanging();
            GameProgress.Save();
        }


        /// <summary>
        /// Committed paint for the selected part; any index outside 0–2 falls back to the body
        /// paint.
        /// </summary>
        public Paint currentPaint
        {
            get
            {
                switch (selectedPart)
                {
                    case 0: return Cars.Car.selected.paint_Body;
                    case 1: return Cars.Car.selected.paint_Wheel;
                    case 2: return Cars.Car.selected.paint_Wheel2;

                    default: return Cars.Car.selected.paint_Body;
                }
            }
        }
        /// <summary>
        /// Pending preview if there is one, otherwise the committed paint; the default case returns
        /// only the committed body paint.
        /// </summary>
        public Paint activePaint
        {
            get
            {
                switch (selectedPart)
                {
                    case 0: return Cars.Car.selected.paint_Body_Temporary ?? Cars.Car.selected.paint_Body;
                    case 1: return Cars.Car.selected.paint_Wheel_Temporary ?? Cars.Car.selected.paint_Wheel;
                    case 2: return Cars.Car.selected.paint_Wheel2_Temporary ?? Cars.Car.selected.paint_Wheel2;

                    default: return Cars.Car.selected.paint_Body;
                }
            }
        }



        public override bool StopRendering()
        {
            return false;
        }

        /// <summary>
        /// The completion callback is invoked before the base activation runs.
        /// </summary>
        public override void Activation(Action onComplited)
        {
            onComplited();
            base.Activation(onComplited);
        }

        /// <summary>
        /// Checks body, then wheel, then second wheel. The first pending temporary raises a
        /// notification carrying that part's index and refuses to leave.
        /// </summary>
        public override bool TryDeactivate()
        {
            if(Cars.Car.selected.paint_Body_Temporary != null)
            {
                new AttentionNotification(0);
                return false;
            }            
            if (Cars.Car.selected.paint_Wheel_Temporary != null)
            {
                new AttentionNotification(1);
                return false;
            }
            if (Cars.Car.selected.paint_Wheel2_Temporary != null)
            {
                new AttentionNotification(2);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rolls back every pending preview after the callback has run, then refreshes the car's
        /// thumbnail and saves progress.
        /// </summary>
        public override void Deactivation(Action onComplited)
        {
            onComplited();
            base.Deactivation(onComplited);

            Cars.Car.selected.RolebackPaintBody();
            Cars.Car.selected.RolebackPaintWheel();
            Cars.Car.selected.RolebackPaintWheel2();

            Cars.Car.selected.UpdateThumbPicture();
            GameProgress.Save();
        }

        /// <summary>
        /// Handlers are detached before current is cleared and the switchers are removed.
        /// </summary>
        public override void Remove()
        {
            base.Remove();

            typeSwitcher.onPaintPartitionChanged -= PaintTypeChanged;

            paintSwitcher.onPaintChanged -= PaintChanged;
            paintSwitcher.onPaintAplayed -= PaintApplayed;

            partSwitcher.onPartChanged -= PartChange;

            current = null;
            Atlas.UnlockTemporary("painting");

            paintSwitcher.Remove();
            typeSwitcher.Remove();
            partSwitcher.Remove();
        }
    }
}

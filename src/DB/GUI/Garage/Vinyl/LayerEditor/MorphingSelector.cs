/*
 * Popup with one slider that sets the bound layer's morphing amount and rebuilds the layer on each
 * move. Like ColorPicker, it closes on a tap outside it or on the garage escape action, and Remove
 * undoes both hooks.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Environments;
using DB.Cars.Aero;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	public class MorphingSelector : LanteTra.UI.Rect
    {
        readonly Atlas atlas;

        GradientSlider slider;

        Layer layer;
        Element currentRoot;

        public MorphingSelector(Layer layer)
        {
            atlas = Atlas.Get("vinyls");

            Style("width:0.4407sh;height:0.7434sh;left:0px;top:0.0852sh;top:0.0855sh;z-index:150;");

            this.layer = layer;
            CreateSliders();

            OnFingerDown(PicketFingerDown);
            currentRoot = LanteTra.UI.GUI.active.rootNode;
            currentRoot.OnFingerDown(RootFingerDown);

            OwnerGarage.current.PushEscapeAction(() =>
            {
                Remove();
                return false;
            });
        }

        void PicketFingerDown(Element s, LanteTra.UI.Event evnt)
        {
            evnt.StopPropagation();
        }

        void RootFingerDown(Element s, LanteTra.UI.Event evnt)
        {
            Remove();
        }

        void CreateSliders()
        {
            Element holder = new Panel(new ScreenHeight(0.0157f))
                .SetSprite(atlas["tools.colorpicker.holder.back"], 12)
                .Style("width:0.1407sh;height:0.6526sh;left:0.1421sh;")
                .AppendTo(this);

            slider = new GradientSlider()
                .Style("center:0.000sh;middle:0px;")
                .AppendTo(holder) as GradientSlider;

            // Morphing in 0..1 maps to a slider value in 0..255, so 0.5 gives (int)(128.0)=128.
            // The value is set before subscribing, so opening the popup causes no rebuild.
            slider.currentValue = (int)(layer.morphing * 255 + 0.5f);
            slider.onChanged += CliderChanged;
            // Fixed grey track, since there is no colour to preview.
            slider.SetColors(new Color(0.4f, 0.4f, 0.4f), new Color(0.2f, 0.2f, 0.2f));
        }

        void CliderChanged(int count)
        {
            // Float division maps back to 0..1, so a value of 128 gives about 0.502.
            layer.SetMorfing((float)count / 255);
            layer.owner.ComplitedBuild();
        }

        /// <summary>
        /// Detach the outside-tap handler and pop the escape entry pushed in the constructor.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            currentRoot.OnFingerDown_Remove(RootFingerDown);
            OwnerGarage.current.PopEscapeAction();
        }
    }
}

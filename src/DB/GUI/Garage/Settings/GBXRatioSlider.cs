/*
 * Draws a slider for one gearbox ratio setting in the range -1 to 1. A rail shows a front layer
 * clipped by a holder whose width tracks the value, and the handle with its value label is
 * attached to the holder so it moves with that width. SetValue maps the setting to the holder
 * width and shows the ratio that the range object gives for it. Dragging turns finger movement
 * into a new setting, calls SetValue and raises onChanged.
 */
using LanteTra.UI;
using System;
using DB.Cars;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Settings
{
    public class GBXRatioSlider : LanteTra.UI.Rect
    {
        Rect progressHolder;
        Atlas atlas;
        Label valueLabel;
        GearboxSettingsRange range;
        bool fingerLocked;

        public GBXRatioSlider(string text, GearboxSettingsRange range)
        {
            Style("width:0.4960sh;height:0.0921sh;");

            this.atlas = Atlas.Get("carSettings");
            this.range = range;

            Element back = new StretchHorizontal(new ScreenHeight(0.0105f))
                .SetSprite(atlas["gearSlider.rail.back"], new Unit(8f))
                .Style("width:0.4960sh;bottom:0.0302sh;")
                .AppendTo(this);

            // The width of this holder decides how much of the front rail shows and where the
            // handle sits, and SetValue is what resizes it.
            progressHolder = new Rect()
                .Style("width:40%;height:100%;").AppendTo(back) as Rect;

            Element front = new StretchHorizontal(new ScreenHeight(0.0105f))
                .SetSprite(atlas["gearSlider.rail.front"], new Unit(8f))
                .Style("width:0.4960sh;")
                .AppendTo(progressHolder);

            Element handler = new TexturedRect()
                .SetSprite(atlas["gearSlider.handler"])
                .Style("right:-0.0690sh;middle:0.00sh;z-index:20;")
                .SetOuter(this)
                .AppendTo(progressHolder);

            new Label(new ScreenHeight(0.04f), Font.TextAlign.left, Font.TextVAlign.top)
                .SetText(text)
                .Style("width:98%;center:0px;")
                .AppendTo(this);

            valueLabel = new Label(new ScreenHeight(0.038f), Font.TextAlign.center, Font.TextVAlign.top)
                .Style("width:0.0855sh;height:100%;center:0px;top:0.029sh;")
                .AppendTo(handler) as Label;

            OnFingerDrag(HandlerDrag);
        }

        public float configValue { get; private set; }

        public event Action<float> onChanged;

        public void SetValue(float value)
        {
            configValue = value;
            float shift = 0.115f;
            float range = 1f - shift - shift;
            // Maps -1..1 onto 11.5%..88.5% of the rail. For example, -1 gives 11.5%, 0 gives 0.115
            // + 0.77 × 0.5 = 50%, and 1 gives 88.5%.
            progressHolder.width = new Percent((shift + range * (value * 0.5f + 0.5f)) * 100f);

            float r = this.range.GetRatiosBySettings(value);
            valueLabel.SetText(r.ToString("0.000"));
        }

        private void HandlerDrag(Element sender, Event evnt)
        {
            // The lock stops a second touch from adding another update handler while a drag is in
            // progress, and onEnded releases it.
            if (fingerLocked) return;
            fingerLocked = true;

            var state = evnt.touchState;
            float startValue = configValue;

            float sh = 1f / LanteTra.UI.GUI.screenHeight;

            state.onUpdate += (t) =>
            {
                float d = (state.position.x - state.dragStartPosition.x) * sh;
                // The offset is measured in screen heights from the drag start. Moving about 0.38
                // screen heights (2 / 5.27) sweeps the whole range, and the result is clamped to
                // -1..1.
                float value = startValue + d * 5.27f;
                if (value > 1f) value = 1f;
                if (value < -1f) value = -1f;
                SetValue(value);
                if (onChanged != null) onChanged(value);
            };

            state.onEnded += (t) =>
            {
                fingerLocked = false;
            };
        }
    }
}

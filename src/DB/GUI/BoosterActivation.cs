/*
 * Plays a short notice that removes itself, telling that a booster was used: a glow bar at the
 * bottom of the screen holding the booster's slot and a localized message. Every step is timed
 * from the timing field. A named Timer starts the fade-out after 1.2 seconds, and the fade-out
 * ends in Remove.
 */
using System.Text;
using UnityEngine;
using DB;
using DB.Boosters;
using DB.GUI;
using DB.Events;
using LanteTra.UI;
using LanteTra;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI
{
    public class BoosterActivation:TexturedRect
    {
        private Atlas atlas;
        private float timing = 0.3f;

        public BoosterActivation(Booster booster, bool strongGlow = false)
        {
            atlas = Atlas.Get("boosters");

            SetSprite(atlas["glow"],SpriteSetMode.textureAndSize)
                .Style("center:0px;bottom:0px;z-index:150;width:1.0197sh;height:0.3342sh;color:#fff0;")
                .IgnoreEvents(true)
                .AppendToRoot();
           
             Element wrapper = new Rect()
                 .Style("height:0.1184sh;;bottom:0.0723sh;color:#fff1;center:0px;")
                 .AppendTo(this);

            Element boosterSlot = new BoosterSmall(booster,null)
                .Style("scale:0.8,0.8;top:0.0078sh;left:0.0078sh;")
                .Hide()
                .AppendTo(wrapper);

            Label label = new Label(new Unit(0.065f,SUnit.screenHeight),Font.TextAlign.left,Font.TextVAlign.top)
                .SetAutosize(false, false)
                .SetTextAreaSize(new Vector2(1500,30))
                .SDF_Effect_Stroke(Color.black,0.2f,0.4f)
                .SetText(Localization.GetString("booster.using."+(int)booster.id),true)
                .Style("left:0.125sh;top:0.02sh;width:0.66sh;height:0.0605sh;color:#ffa400;")
                .AppendTo(wrapper)
                as Label;

            // The wrapper is sized to the laid-out text width plus the 0.125 screen-height left
            // offset where the label starts.
            wrapper.width = new Unit(label.fontParams.calculatedSize.x + 0.125f * LanteTra.UI.GUI.screenHeight);

            Element overglow = new Panel(new Unit(0.0276f,SUnit.screenHeight))
                .SetSprite(atlas["slotOverglow"],new Unit(21))
                .Style("width:0.141sh;height:0.141sh;z-index:20;left:-0.011sh;top:-0.011sh;color:#fff0;")
                .SetOuter(true)
                .AppendTo(wrapper);
            // With timing 0.3, the overglow fades in over 0.18 s and the label over 0.3 s. This
            // glow reaches alpha 0.7 or 0.2 over 0.285 s, after which the overglow fades out and
            // the slot appears.
            overglow.Animate(timing * 0.6f, new Animations.Color(1,1,1,1));

            label.FadeIn(timing * 1f);

            Animate(timing*0.95f, () =>
            {
                overglow.FadeOut(timing);
                boosterSlot.Show();
            },
            new Animations.Color(new Color(1, 1, 1, strongGlow ? 0.7f : 0.2f)));

            Timer fader = new Timer(1.2f, FadeOutBooster, "booster.activation.fade");

        }

        private void FadeOutBooster()
        {
            // Fades to alpha 0 over 0.225 s and removes the element when done; the children fade
            // over the same time.
            Animate(timing*0.75f, Remove, new Animations.Color(1, 1, 1, 0));
            FadeOutChildrenRecursively(timing*0.75f);
        }
    }
}

/*
 * A tappable button for the vinyl editor: a sprite from the vinyls atlas with a localized caption
 * below it, both chosen by the ActionIconType given to the constructor. SetAction connects taps to
 * a callback that receives the stored type, so one handler can serve several buttons and branch on
 * the type.
 */
using System;
using UnityEngine;

using LanteTra.UI;
using LanteTra;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Garage.Vinyl
{
    public class ActionIcon : Rect
    {
        ActionIconType iconType;

        public ActionIcon(ActionIconType type)
        {
            Atlas atlas = Atlas.Get("vinyls");

            Style("width:0.16sh;height:0.125sh;");


            iconType = type;


            TexturedRect icon = new TexturedRect().Style("center:0px;").AppendTo(this) as TexturedRect;

            // The SDF stroke draws a black outline around the caption glyphs.
            Label iconLabel = new Label(new ScreenHeight(0.03f), Font.TextAlign.center, Font.TextVAlign.top).SDF_SetThreshold(0.2f, 0.5f).
                SDF_Effect_Stroke(Color.black, 0.5f, 0.4f).Style("height:0.04sh;width:100%;bottom:0px;").AppendTo(this) as Label;

            // Each case sets the sprite, its vertical offset and the caption. Clear and remove
            // share the delete sprite but differ in caption. Types without a case leave the sprite
            // and caption unset.
            switch (type)
            {
                case ActionIconType.save:
                    icon.SetSprite(atlas["actions.icon.save"]).top = new ScreenHeight(0.01f); iconLabel.SetText(Localization.GetString("vinyl.gui.save")); break;

                case ActionIconType.revert:
                    icon.SetSprite(atlas["actions.icon.revert"]).top = new ScreenHeight(0.0f); iconLabel.SetText(Localization.GetString("vinyl.gui.revert")); break;

                case ActionIconType.clear:
                    icon.SetSprite(atlas["actions.icon.delete"]).top = new ScreenHeight(0.0f); iconLabel.SetText(Localization.GetString("vinyl.gui.clear")); break;

                case ActionIconType.apply:
                    icon.SetSprite(atlas["actions.icon.apply"]).top = new ScreenHeight(0.01f); iconLabel.SetText(Localization.GetString("vinyl.gui.applay")); break;

                case ActionIconType.clone:
                    icon.SetSprite(atlas["actions.icon.copy"]).top = new ScreenHeight(0.01f); iconLabel.SetText(Localization.GetString("vinyl.gui.copy")); break;

                case ActionIconType.remove:
                    icon.SetSprite(atlas["actions.icon.delete"]).top = new ScreenHeight(0.0f); iconLabel.SetText(Localization.GetString("vinyl.gui.delete")); break;

                case ActionIconType.basket:
                    icon.SetSprite(atlas["actions.icon.basket"]).top = new ScreenHeight(0.0f); iconLabel.SetText(Localization.GetString("vinyl.gui.basket")); break;

                case ActionIconType.moveUp:
                    icon.SetSprite(atlas["actions.icon.moveUp"]).top = new ScreenHeight(0.0f); iconLabel.SetText(Localization.GetString("vinyl.gui.moveUp")); break;

                case ActionIconType.moveDown:
                    icon.SetSprite(atlas["actions.icon.moveDown"]).top = new ScreenHeight(0.0f); iconLabel.SetText(Localization.GetString("vinyl.gui.moveDown")); break;
            }

     

        }

        public ActionIcon SetAction(Action<ActionIconType> action)
        {
            // Uses +=, so calling SetAction repeatedly adds handlers, and each tap then runs every
            // one of them.
            onTap += delegate (Element s, Event e)
            {
                action(iconType);
            };

            return this;
        }
       
    }
}

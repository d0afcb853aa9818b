/*
 * Makes a ButtonShared with the large round sprite, with font size and width set as fixed
 * fractions of screen height so the button scales with the display.
 */
using System;
using DB.GUI;
using LanteTra.UI;
using UnityEngine;

namespace DB.Environments
{
    public class ActionButton: ButtonShared
    {
        public ActionButton(String text, Action tapAction):base (text, tapAction,TextureSprite.roundBig)
        {
            label.SetFontSize(new LanteTra.UI.Unit(0.045f,LanteTra.UI.SUnit.screenHeight));

            width = new LanteTra.UI.Unit(0.3f, LanteTra.UI.SUnit.screenHeight);
        }
        
    }
}

/*
 * A fixed-size orange shared button with the localized to-shop text; it runs the given tap action,
 * and its label font and offset are set in screen heights.
 */
using LanteTra.UI;
using LanteTra;
using LanteTra.UI.Animations;
using UnityEngine;

namespace DB.GUI.Garage.Tuning
{
    public class BuyBaseResourceButton : ButtonShared 
    {
        public BuyBaseResourceButton(System.Action tapAction) : base (Localization.GetString("tuning.resources.toShop"), tapAction, TextureSprite.roundBig_Orange)
        {
            label.SetFontSize(new Unit(0.058f, LanteTra.UI.SUnit.screenHeight)).Style("top:0.0185sh;");
            Style("width:0.50sh;height:0.11sh;");
        }
    }
}

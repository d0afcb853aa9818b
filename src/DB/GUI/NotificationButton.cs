/*
 * Round big blue shared button with a label font 0.045 screen heights tall, moved down 0.0185
 * screen heights, and a fixed width of 0.28 screen heights.
 */
using System;
using LanteTra.UI;

namespace DB.GUI
{
    public class NotificationButton : ButtonShared
    {
        public NotificationButton(string title, Action tapAction) : 
            base (title, tapAction, TextureSprite.roundBig_Blue)
        {
            label.SetFontSize(new Unit(0.045f, SUnit.screenHeight)).Style("top:0.0185sh;");
            SetLabelText(string.Format(Helpers.numberFormat, title));
            
            Style("width:0.28sh;");
        }
    }
}

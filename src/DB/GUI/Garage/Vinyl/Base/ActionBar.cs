/*
 * A row of vinyl actions. Revert and clear are always shown, while save and basket share the left
 * slot and SetBasketCount shows exactly one of them. Every icon routes its taps through IconAction
 * to the onAction handler.
 */
using System;
using UnityEngine;

using LanteTra.UI;
using LanteTra;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Vinyl.Base
{
    public class ActionBar : Rect
    {
        ActionIcon save;
        ActionIcon basket;
        Element basketMark;

        Label markLabel;
        public ActionBar()
        {
           Style("width:0.65sh;height:0.125sh;center:0px;");
            
           save = new ActionIcon(ActionIconType.save).SetAction(IconAction).Style("left:0px;").AppendTo(this).Hide() as ActionIcon;
            basket = new ActionIcon(ActionIconType.basket).SetAction(IconAction).Style("left:0px;").AppendTo(this).Hide() as ActionIcon;           

                Element revert = new ActionIcon(ActionIconType.revert).SetAction(IconAction).Style("center:0.0sh").AppendTo(this);
               Element clear = new ActionIcon(ActionIconType.clear).SetAction(IconAction).Style("right:0.0px;").AppendTo(this);
            
            Atlas atlas = Atlas.Get("vinyls");

            // The count badge is attached to the basket icon, so it hides and shows along with it.
            basketMark =  new TexturedRect().SetSprite(atlas["actions.icon.basket.circle"]).Style("right:0.03sh;top:-0.02sh;z-index:10;").SetOuter(LanteTra.UI.GUI.active.rootNode).AppendTo(basket) as TexturedRect;
            markLabel  = new Label(new ScreenHeight(0.033f), Font.TextAlign.center, Font.TextVAlign.top).SetText("12").SDF_SetThreshold(0.2f,0.5f).Style("width:100%;").AppendTo(basketMark) as Label;

        }

        public event Action<ActionIconType> onAction;

        /// <summary>
        /// Example: a count of 0 shows save, and a count of 3 shows the basket with a badge reading
        /// 3.
        /// </summary>
        public void SetBasketCount(int count)
        {
            if(count == 0)
            {
                save.Show();
                basket.Hide();

            }
            else
            {
                save.Hide();
                basket.Show();
                markLabel.SetText(count.ToString());
            }
        }

        public void SetActionHandler(Action<ActionIconType> handler)
        {
            // Plain assignment replaces any handlers added to onAction with +=.
            onAction = handler;
        }

        void IconAction(ActionIconType icon)
        {
            // Taps made before a handler is set are dropped.
            if(onAction != null)
            {
                onAction(icon);
            }
        }
       
    }

}

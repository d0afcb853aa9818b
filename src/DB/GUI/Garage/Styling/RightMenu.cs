/*
 * Styling side panel anchored to the right edge of root. It builds a translucent frame from
 * shared-atlas sprites: a header and two stretched border sections, each capped above and below. A
 * darker holder on top contains a splitter, a price area and an apply button. The button escapes
 * the current environment and plays an interface click sound. The constructor finishes by
 * resetting the state to undefined and then requesting needBuy through SetState.
 */
using System;
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using DB.GUI.Controlers;
using Font = LanteTra.UI.Font.Font;

namespace DB.GUI.Garage.Styling
{
    public class RightMenu : LanteTra.UI.Rect
    {
        protected TexturedRect holder;
        StylingChangeState currentState;
        public RightMenu() : base()
        {
            Style("width:0.3421sh;height:0.2sh;middle:0px;right:0px;color:#fff2;").AppendTo(root);

            
            var atlas = Atlas.Get("shared");

            new TexturedRect().SetSprite(atlas["rightBar.border.header"], SpriteSetMode.textureAndSize).
                Style("top:0px;left:0px;").AppendTo(this);

            // The loop sprite stretches to the given height; the top and bottom caps are attached
            // outside it at bottom:100% and top:100%, so they extend past its edges.
            Element loop = new TexturedRect().SetSprite(atlas["rightBar.border.loop"], SpriteSetMode.textureAndSize).
                Style("top:0.0486sh;left:0px;height:0.051sh;").AppendTo(this);
            new TexturedRect().SetSprite(atlas["rightBar.border.top"], SpriteSetMode.textureAndSize).
                Style("bottom:100%;").SetOuter().AppendTo(loop);
            new TexturedRect().SetSprite(atlas["rightBar.border.bottom"], SpriteSetMode.textureAndSize).
                Style("top:100%;").SetOuter().AppendTo(loop);

            // Second border section, pinned to the bottom of the panel instead of the top.
            loop = new TexturedRect().SetSprite(atlas["rightBar.border.loop"], SpriteSetMode.textureAndSize).
                Style("bottom:0.006sh;left:0px;height:0.083sh;").AppendTo(this);
            new TexturedRect().SetSprite(atlas["rightBar.border.top"], SpriteSetMode.textureAndSize).
                Style("bottom:100%;").SetOuter().AppendTo(loop);
            new TexturedRect().SetSprite(atlas["rightBar.border.bottom"], SpriteSetMode.textureAndSize).
                Style("top:100%;").SetOuter().AppendTo(loop);

            var font = Font.Get("MyriadProC");
            
            
            // z-index 1 draws the holder and its children above the border sprites appended
            // earlier.
            holder = new TexturedRect().Style("width:100%;height:100%;" +
                "pixel-correction:0.0084,0,0,0.0105#sh;z-index:1;color:#0009;").
                AppendTo(this) as TexturedRect;
            
            var back = new TexturedRect().SetSprite(atlas["rightBar.splitter"], SpriteSetMode.textureAndSize).
                Style("top:0.0px;center:0px;").SetName("priceBack").AppendTo(holder);
            var priceHolder = new Rect().Style("top:0.0578sh;center:0px;width:0.2sh;height:0.05sh;")
                .AppendTo(holder).SetName("priceHolder");


            // Pressing apply leaves the screen through Environment.Escape and then plays the click
            // sound.
            var button = new FlatButton(Localization.GetString("bodyStyling.applay"), () =>
            {
                LanteTra.Environment.current.Escape();
                SoundManager.PlayIntarface("shared.bank_click_0");
            }).Style("bottom:0.055sh;center:0px;width:0.2526sh;")
            .AppendTo(holder);
            // Resetting to undefined first means the needBuy request below always differs from the
            // stored state.
            currentState = StylingChangeState.undefined;
            SetState(StylingChangeState.needBuy);
        }

        void SetState(StylingChangeState state, int price = 0)
        {
        }
    }
}

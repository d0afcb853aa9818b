/*
 * Draws one row of a car specification: a pictogram, a localized title, a numeric value and a
 * progress bar whose fill is the value as a share of a fixed maximum. The constructor picks the
 * sprite, the title key and the maximum from the param index, 0 to 4. SetValue later writes the
 * number and resizes the fill.
 */
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Autosalon
{
    public class ParamData:Rect
    {
        private Element progressBack;
        private Element progressFrwd;
        private Label valueLabel;

        /// <summary>
        /// Bar scale for this row; it stays 0 for an index outside 0 to 4, since no case sets it.
        /// </summary>
        private int maxValue;

        public ParamData(int param)
        {
            Style("width:100%;height:0.0763sh;color:#fff2;pixel-correction:0,0.0263,0,0.0197#sh;");
            TexturedRect pictogramm = new TexturedRect()
                .Style("z-index:20;")
                .AppendTo(this) as TexturedRect;

            Atlas atlas = Atlas.Get("autosalon");
            
            progressBack = new TexturedRect()
                .SetSprite(atlas["spec.back"], SpriteSetMode.textureAndSize)
                .Style("width:100%;pixel-correction:0,0,0,0.05#sh;bottom:0.0035sh;")
                .AppendTo(this);

            // The fill is a child of the back, so its percent width is relative to the back.
            progressFrwd = new TexturedRect()
                .SetSprite(atlas["spec.value"], SpriteSetMode.textureAndSize)
                .AppendTo(progressBack);

            Label paramTitle = new Label(new Unit(0.04f, SUnit.screenHeight),
                Font.TextAlign.left,
                    Font.TextVAlign.top)
                .Style("width:0.2039sh;height:0.0460sh;left:0.078sh;top:0.005sh;")
                .AppendTo(this)
                as Label;

            valueLabel = new Label(new Unit(0.048f, SUnit.screenHeight),
                Font.TextAlign.right,
                    Font.TextVAlign.top)
                .SetText("1250")
                .Style("width:0.0986sh;height:0.0460sh;right:0.005sh;top:-0.004sh;")
                .AppendTo(this)
                as Label;

            // The index order power, acceleration, speed, grip, gearbox must match the order in
            // which RightMenu.SetData passes scores.
            switch (param)
            {
                case 0:
                    pictogramm.SetSprite(atlas["spec.power"], SpriteSetMode.textureAndSize);
                    paramTitle.SetText(Localization.GetString("autosalon.spec.power"));
                    maxValue = 1250;
                    break;
                case 1:
                    pictogramm.SetSprite(atlas["spec.acceleration"], SpriteSetMode.textureAndSize);
                    paramTitle.SetText(Localization.GetString("autosalon.spec.accel"));
                    maxValue = 800;
                    break;
                case 2:
                    pictogramm.SetSprite(atlas["spec.speed"], SpriteSetMode.textureAndSize);
                    paramTitle.SetText(Localization.GetString("autosalon.spec.speed"));
                    maxValue = 800;
                    break;
                case 3:
                    pictogramm.SetSprite(atlas["spec.grip"], SpriteSetMode.textureAndSize);
                    paramTitle.SetText(Localization.GetString("autosalon.spec.grip"));
                    maxValue = 1250;
                    break;
                case 4:
                    pictogramm.SetSprite(atlas["spec.gbx"], SpriteSetMode.textureAndSize);
                    paramTitle.SetText(Localization.GetString("autosalon.spec.gbx"));
                    maxValue = 1000;
                    break;
            }

        }

        /// <summary>
        /// Overwrites both the value label and the bar width, so it can be called again for each
        /// car shown.
        /// </summary>
        public void SetValue(int score)
        {
            valueLabel.SetText(score.ToString(Helpers.numberFormat));
            // Casting before dividing avoids integer division; for example 400 of 800 gives 50
            // percent. A score above maxValue gives more than 100 percent, since the width is not
            // clamped.
            progressFrwd.width = new Unit(((float)score/(float)maxValue)*100, SUnit.percent);
        }
    }
}

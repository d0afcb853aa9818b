/*
 * Shows one car stat as an icon, a numeric value and a name, with a difference label placed over
 * the name. SetCurrentValue stores the baseline. SetPreviewValue compares a candidate against that
 * baseline, colours the value and the difference green for a gain or red for a loss, and
 * cross-fades from the name to the difference. SetInvertPositive flips which direction counts as a
 * gain. The differenceShow flag keeps the fades from replaying, and HideDifference restores the
 * white baseline text.
 */
using UnityEngine;

using LanteTra;
using LanteTra.UI;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Tuning
{
    public class ParamSlot : Rect
    {
        TexturedRect icon;
        Label valueLabel;
        Label nameLabel;

        Label differenceLabel;

        int currentValue;
        bool differenceShow;
        bool positiveInvert;

        const float fadeTime = 0.2f;

        public ParamSlot()
        {
            Style("width:0.2342sh;height:0.0960sh;");

            valueLabel =  new Label(new Unit(0.050f, SUnit.screenHeight), Font.TextAlign.left, Font.TextVAlign.top, null).SDF_SetThreshold(0.1f, 0.5f).MakeDynamic().SetText("999").Style("width:0.125sh;height:0.0592sh;left:0.102sh;top:-0.005sh;").AppendTo(this) as Label;
            nameLabel  = new Label(new Unit(0.035f, SUnit.screenHeight), Font.TextAlign.left, Font.TextVAlign.top, null).SDF_SetThreshold(0.1f, 0.5f).SetText("999").Style("width:0.125sh;height:0.0592sh;left:0.102sh;top:0.045sh;").AppendTo(this) as Label;

            // Placed exactly over the name label and starts hidden, so after the fades settle only
            // one of the two shows.
            differenceLabel = new Label(new Unit(0.035f, SUnit.screenHeight), Font.TextAlign.left , Font.TextVAlign.top ).SDF_SetThreshold(0.1f, 0.5f).MakeDynamic().SetText("+33").Style("width:0.125sh;height:0.0592sh;left:0.102sh;top:0.045sh;").AppendTo(this).Hide() as Label;
        }

        public ParamSlot SetIcon(string icon)
        {
            Atlas atlas = MenuTuningTree.textureAtlas;

            // Each call appends another TexturedRect and overwrites the field, so calling it twice
            // leaves two sprites in the slot.
            this.icon =new TexturedRect().SetSprite(atlas[icon], SpriteSetMode.textureAndSize).Style("left:0.0sh;").AppendTo(this) as TexturedRect;
           
            return this;
        }

        public ParamSlot SetParamName(string name)
        {
            Atlas atlas = MenuTuningTree.textureAtlas;

            nameLabel.SetText(name);

            return this;
        }

        public ParamSlot SetCurrentValue(int value)
        {
            currentValue = value;
            valueLabel.SetText(value.ToString()).color = Color.white;

            return this;
        }

        public ParamSlot SetPreviewValue(int prewScore)
        {
            // Example: with currentValue 100 and a preview of 120, a normal slot shows 120 and +20
            // in green. An inverted slot shows the same text in red.
            if (positiveInvert)
            {
                if (prewScore > currentValue)
                {
                    valueLabel.SetText(prewScore.ToString()).color = Color.red;
                    differenceLabel.SetText(string.Format("+{0}",prewScore - currentValue)).color = Color.red;
                }
                else if (prewScore < currentValue)
                {
                    valueLabel.SetText(prewScore.ToString()).color = Color.green;
                    differenceLabel.SetText(string.Format("-{0}", currentValue - prewScore)).color = Color.green;
                }
            }
            else
            {
                if (prewScore > currentValue)
                {
                    valueLabel.SetText(prewScore.ToString()).color = Color.green;
                    differenceLabel.SetText(string.Format("+{0}", prewScore - currentValue)).color = Color.green;
                }
                else if (prewScore < currentValue)
                {
                    valueLabel.SetText(prewScore.ToString()).color = Color.red;
                    differenceLabel.SetText(string.Format("-{0}", currentValue - prewScore)).color = Color.red;
                }
            }

            // Equal values skip both colouring branches, so hiding the difference here is what
            // puts the baseline text back if a difference was showing.
            if (prewScore == currentValue)
            {
                HideDifference();
            }
            else
            {
                ShowDifference();
            }

            return this;
        }

        public ParamSlot ResetPreview()
        {
            HideDifference();
            return this;
        }

        public ParamSlot SetInvertPositive()
        {
            positiveInvert = true;

            return this;
        }

        void ShowDifference()
        {
            // Repeated previews with a changed value update the text but don't restart the fades.
            if (differenceShow == true) { return; }

            differenceShow = true;

            nameLabel.FadeOut(fadeTime);
            differenceLabel.FadeIn(fadeTime);
        }

        void HideDifference()
        {
            if (differenceShow == false) { return; }

            differenceShow = false;

            // Only this method and SetCurrentValue restore the white baseline text. ShowDifference
            // leaves the preview value on display.
            valueLabel.SetText(currentValue.ToString()).color = Color.white;

            nameLabel.FadeIn(fadeTime);
            differenceLabel.FadeOut(fadeTime);

        }
    }
}

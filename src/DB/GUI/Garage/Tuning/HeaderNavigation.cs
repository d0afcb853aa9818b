/*
 * Draws one breadcrumb tab in the resource window header: a stretched sprite carrying the
 * resource's upper-cased localized name. The tab's width follows the measured text. Select and
 * Deselect swap the sprite and text colour between the active and inactive looks. The owning
 * window reads buttonWidth to place tabs side by side and deep to return to a level when a tab is
 * tapped.
 */
namespace DB.GUI.Garage.Tuning {

    using LanteTra;
    using LanteTra.UI;
    using UnityEngine;
    using GUI = LanteTra.UI.GUI;
    using Font = LanteTra.UI.Font;

    public class HeaderNavigation : StretchHorizontal {
        private Label text;
        public float buttonWidth;
        /// <summary>
        /// Level of this tab in the trail, fixed at creation; the window compares it with its
        /// current level on tap.
        /// </summary>
        public readonly int deep;
        public ResourceID resID;

        public HeaderNavigation(ResourceDescripter infoWindow, ResourceID resID, int deep) : base(new Unit(0.0394f, SUnit.screenHeight)) {
            Atlas tuning = Atlas.Get("tuning");

            text = (new Label(new Unit(0.046f, SUnit.screenHeight), Font.TextAlign.left, Font.TextVAlign.top))
            .SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient)
            .SDF_Effect_Stroke(Color.black, 0.5f, 0.5f).SetAutosize(false).SetTextAreaSize(new Vector2(1000, 20))
            .Style("width:0.32sh;height:0.06sh;left:0.031sh;top:0.011sh;z-index:20;").AppendTo(this) as Label;

            SetSprite(tuning["resource.header.base.active"], new Unit(0.0394f, SUnit.screenHeight));

            SetResource(resID);
            this.deep = deep;
        }

        public void Deselect() {
            Atlas tuning = Atlas.Get("tuning");

            text.color = new Color(0.55f, 0.55f, 0.55f);
            SetSprite(tuning["resource.header.base.inactive"], new Unit(0.0394f, SUnit.screenHeight));
        }

        public void Select() {
            Atlas tuning = Atlas.Get("tuning");

            text.color = Color.white;
            SetSprite(tuning["resource.header.base.active"], new Unit(0.0394f, SUnit.screenHeight));
        }

        public void SetResource(ResourceID resID) {
            this.resID = resID;
            text.SetText(Localization.GetString("resource.name." + ((int)resID)).ToUpper(), true);

            // Width is the text width plus 0.06 screen heights. buttonWidth is 0.022 heights less,
            // so the next tab, placed at this tab's left plus buttonWidth, overlaps it by that
            // amount.
            width = new Unit(text.fontParams.calculatedSize.x + 0.06f * GUI.screenHeight);
            buttonWidth = width.value - 0.022f * GUI.screenHeight;
        }
    }
}

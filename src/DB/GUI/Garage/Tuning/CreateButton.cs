/*
 * Builds the craft button, a big round button whose label shows a localized caption followed by
 * the price. Its size is set relative to screen height.
 */
namespace DB.GUI.Garage.Tuning {
    using DB.Progress;
    using LanteTra;
    using LanteTra.UI;
    using LanteTra.UI.Font;
    using System;
    using UnityEngine;

    public class CreateButton : ButtonShared {
        public CreateButton(Action tapAction, int price) : base(Localization.GetString("storage.boosters.create"), tapAction, ButtonShared.TextureSprite.roundBig) {
            label.SetFontSize(new Unit(0.065f, SUnit.screenHeight)).SetEmbedProcess(Helpers.DescIconDrow_65).Style("top:0.013sh;height:0.07sh;");

            // Argument 1, the caption, comes first and argument 0, the price, comes last in N
            // format; the inline tag between them is drawn by the embed process set above.
            label.SetText(string.Format(Helpers.numberFormat, "{1}   <* e:silver.huge;></> {0:N}", price, Localization.GetString("tuning.resources.create.button")), false);

            width = new Unit(0.5f, SUnit.screenHeight);
            height = new Unit(0.11f, SUnit.screenHeight);
        }
    }
}

/*
 * Builds the collection progress panel shown for a locked partition: an icon, a header line, and a
 * bar with a current/max counter. The bar is a back panel holding a mask sized to the collected
 * percentage, and the front panel sits inside that mask.
 */
using LanteTra;
using LanteTra.UI;
using DB.Cars.Aero;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
    public class PogressHolder : Rect
    {
        float progressWidthPadding;

		public PogressHolder(int currentCount, int maxCount)
		{
			Style("width:1.0197sh;height:0.0868sh;color:#fff2;top:0.02sh;");

			Atlas atlas = Atlas.Get("shared");
			Atlas atlas_vinyls = Atlas.Get("vinyls");

            float textWidth = 1.0197f;
            // 1.0197 - 0.105 = 0.9147 sh is the width shared by the bar back, the bar front and
            // the header text.
            float textHeight = textWidth - 0.105f;
            progressWidthPadding = 0.0078f / textHeight * 0.65f;

			Element progressBarBack = new Panel(0.0078f.ScreenHeight())
				.SetSprite(atlas["collection.progress.bar.back"], 6)
                .Style("height:0.053sh;bottom:0px;left:0.095sh;")
				.AppendTo(this);

            progressBarBack.width = textHeight.ScreenHeight();

			Element progressBarMask = new Rect()
				.Style("height:100%;")
				.AppendTo(progressBarBack);
                
            // 3 of 12 gives 25%. The division is in floats, so a maxCount of 0 yields Infinity or
            // NaN rather than an exception.
            progressBarMask.width = new Percent(currentCount * 100f / maxCount);

			Element progressBarFront = new Panel(0.0078f.ScreenHeight())
				.SetSprite(atlas["collection.progress.bar.front"], 6)
				.Style("height:100%;")
				.AppendTo(progressBarMask);

            // The front panel gets the full bar width, not 100% of the mask, so its sprite keeps
            // the bar's proportions at any progress.
            progressBarFront.width = textHeight.ScreenHeight();

			Element progressIconBack = new Panel(0.0078f.ScreenHeight())
				.SetSprite(atlas["collection.progress.icon.back"], 6)
				.Style("width:0.0868sh;height:0.0868sh;")
				.AppendTo(this);

			new TexturedRect()
				.SetSprite(atlas_vinyls["progress.icon"])
				.Style("center:0px;middle:0px;")
				.AppendTo(progressIconBack);

			Element HeaderText = new Label(new Unit(0.036f, SUnit.screenHeight),
                Font.TextAlign.left, Font.TextVAlign.top)
				.SetText("Собирай <* c:9ef;>ВИНИЛЫ</> для открытия раздела")
				.SDF_Effect_Stroke(UnityEngine.Color.black, 0.37f, 0.62f)
				.SetColorFilling(UnityEngine.Color.white, Font.FontColorFilling.solid)
                .SDF_SetThreshold(0.2f, 0.5f)
				.Style("height:0.0789sh;top:-0.006sh;left:0.096sh;")
				.AppendTo(this);

            HeaderText.width = textHeight.ScreenHeight();

			new Label(new Unit(0.048f, SUnit.screenHeight),
                Font.TextAlign.center, Font.TextVAlign.top)
				.SDF_Effect_Stroke(UnityEngine.Color.black, 0.37f, 0.62f)
				.SetText(currentCount + "/" + maxCount)
				.SetColorFilling(UnityEngine.Color.white, Font.FontColorFilling.solid)
				.Style("width:0.3sh;height:0.06sh;center:0px;top:-0.005sh;z-index:20;")
				.AppendTo(progressBarBack);

		}
    }
}

/*
 * Shows one wheel disk sample on a back sprite. A corner badge marks opened wheels, and a centred
 * icon is chosen from the variant id. The setters return the preview so calls can be chained.
 */
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using DB.Progress.Collections;
using DB.Cars;

namespace DB.GUI.Garage.Wheels
{
    public class DiskPreview : TexturedRect
	{
		TexturedRect icon;
		TexturedRect icon2;
		TexturedRect opened;
		public int targetOffset = 0;

		Atlas atlas;

		int _variant;
		public int variant { get { return _variant; } }

		public DiskPreview()
		{
			atlas = Atlas.Get("wheels");

			opened = new TexturedRect()
				.SetSprite(atlas["sample.opened"])
				.Style("z-index:8;top:0px;right:0px;").
				AppendTo(this)
				.Hide() as TexturedRect;



			SetSprite(atlas["sample.back"]);

			icon = new TexturedRect()
				.Style("middle:0px;center:0px;")
				.AppendTo(this) as TexturedRect;

			icon2 = new TexturedRect()
				.Style("middle:0px;center:0px;")
				.AppendTo(this)
				.Hide() as TexturedRect;
		}

		public DiskPreview SetTargetOffset(int offset)
		{
			targetOffset = offset;
			return this;
		}

		public DiskPreview SetVariant(WheelDescription desc, bool smooth = false)
		{

			this._variant = desc.id;

			if (desc.opened)
			{
				opened.Show();
			}
			else
			{
				opened.Hide();
			}

			if (!smooth)
			{
				// The sprite key is "icon." followed by the id, scaled to 65% of its atlas size.
				AtlasSprite sp = atlas["icon." + variant];
				sp.width *= 0.65f;
				sp.height *= 0.65f;
				icon.SetSprite(sp).Show();
				icon2.Hide();
			}

			return this;
		}

		public DiskPreview SetDesappearProgress(float progress)
		{
			// Progress 0 is fully opaque and 1 is invisible; 0.25 gives alpha 0.75.
			color = new UnityEngine.Color(1f, 1f, 1f, 1f - progress);
			return this;
		}
	}
}

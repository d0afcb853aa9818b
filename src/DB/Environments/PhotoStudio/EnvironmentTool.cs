/*
 * ReflectionThumb is a tappable icon that loads a reflection texture and can show a highlight.
 * EnvironmentTool places a light-intensity slider and a row of four thumbs. Moving the slider
 * rescales the environment's light probes. Tapping a thumb makes it the only highlighted one and
 * applies its texture to the car's reflection.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Cars;

namespace DB.Environments.PhotoStudio
{
	/// <summary>
	/// Texture loading and the child icon are handled in the constructor, so each instance is ready
	/// once it is built.
	/// </summary>
	public class ReflectionThumb : TexturedRect
	{
		public Texture cubemap;
		protected Atlas atlas;

		private readonly string iconName;
		private readonly string cubeName;
		private TexturedRect icon;
		
		public ReflectionThumb(string iconName, string cubeName)
		{
			this.iconName = iconName;
			this.cubeName = cubeName;
			
			// TexturedRect has no BaseInit to override here, so this class calls its own setup
			// steps directly.
			BaseInit();
			CreateContent();
		}

		protected virtual void BaseInit()
		{
			this.atlas = LanteTra.UI.Atlas.Get("photoStudio");
			this.Style("color:#aaf0;width:0.12sh;height:0.12sh;");

			// Loads from a Resources folder path built from the cube name, for example
			// "texture/reflections/studio.1".
			this.cubemap = Resources.Load<Texture>("texture/reflections/"+cubeName);
		}

		void CreateContent()
		{
			this.icon = new TexturedRect()
				.SetSprite(atlas[iconName])
				.Style("center:0px;middle:0px;")
				.AppendTo(this) as TexturedRect;
		}

		/// <summary>
		/// Only the alpha changes, so an inactive thumb's background is fully transparent and an
		/// active one is 0.3 opaque.
		/// </summary>
		internal void Deactivate()
		{
			this.color = new Color(0.7f, 0.7f, 1f, 0f);
		}

		internal void Activate()
		{
			this.color = new Color(0.7f, 0.7f, 1f, 0.3f);
		}
	}

	public class EnvironmentTool : Tool
	{
		private readonly StudioCarBinding targetCar;
		private readonly StudioEnvironment photoEnvironmet;
		private ReflectionThumb[] thumbs;
		/// <summary>
		/// Bounds of the light-probe multiplier that the slider range 0..255 maps onto.
		/// </summary>
		private const float minLight = 0.05f;
		private const float maxLight = 1.5f;
		private ReflectionThumb activeThumb;
		
		public EnvironmentTool(StudioCarBinding car, StudioEnvironment photoEnvironmet)
		{
			this.targetCar = car;
			this.photoEnvironmet = photoEnvironmet;
		}

		protected override void BaseInit()
		{
			base.BaseInit();
			this.Style("height:0.23sh;width:0.9sh;bottom:0.17sh;center:0px;");
		}

		protected override void CreateContent()
		{
			base.CreateContent();
			CreateLightConfig();
			CreateReflectionConfig();
		}

		void CreateLightConfig()
		{
			Atlas atlas = LanteTra.UI.Atlas.Get("photoStudio");

			GradientSlider lightSlider = new GradientSlider().AppendTo(this) as GradientSlider;
			lightSlider.SetColors(new Color(0.9f, 0.9f, 0.8f), new Color(0.3f, 0.3f, 0.4f));
			// The start value is set before onChanged is subscribed, so it does not apply any
			// lighting at creation.
			lightSlider.currentValue = 225;
			lightSlider.onChanged += LightIntensChanged;
			lightSlider.Style("center:0px;top:0.042sh;");

			Element darkImage = new TexturedRect()
				.SetSprite(atlas["icon.moon"])
				.Style("left:0.05sh;top:0.030sh;")
				.AppendTo(this);

			Element brightImage = new TexturedRect()
				.SetSprite(atlas["icon.sun"])
				.Style("right:0.05sh;top:0.030sh;")
				.AppendTo(this);
		}

		void LightIntensChanged(int value)
		{
			// For example, 225 gives factor 225/255 ≈ 0.882, and Lerp(0.05, 1.5, 0.882) ≈ 1.33.
			float factor = (float)value/(float)(255);
			photoEnvironmet.ModifyLighprobes(Mathf.Lerp(minLight, maxLight, factor));
		}

		void CreateReflectionConfig()
		{
			this.thumbs = new ReflectionThumb[]{
				new ReflectionThumb("reflectThumbs.1", "studio.1"),
				new ReflectionThumb("reflectThumbs.2", "studio.2"),
				new ReflectionThumb("reflectThumbs.3", "studio.3"),
				new ReflectionThumb("reflectThumbs.4", "studio.4"),
			};

			for (int i =0;i < thumbs.Length;i++) {
				ReflectionThumb thumb = thumbs[i];
				// Thumbs sit 0.15sh apart from 0.04sh, at 0.04, 0.19, 0.34 and 0.49sh.
				thumb.left = new ScreenHeight(i*0.15f+0.04f);
				thumb.bottom = new ScreenHeight(0.01f);
				thumb.AppendTo(this);

				// The thumb variable is declared inside the loop, so each lambda captures its own
				// thumb.
				thumb.onTap += (s, e)=>{ SetActiveCubemap(thumb); };
			}
		}

		void SetActiveCubemap(ReflectionThumb thumb)
		{
			// activeThumb is null until the first tap, so at first there is nothing to
			// unhighlight.
			if(activeThumb!=null)
				activeThumb.Deactivate();

			activeThumb = thumb;
			thumb.Activate();

			targetCar.car.SetReflection(thumb.cubemap, false);
		}
	}
}

/*
 * A tall settings tile with three sliders, each from 0 to 1, for music, car and environment
 * volume, each starting from the stored audio config. A slider callback writes the new value into
 * the config, applies music and environment levels to their managers at once, and raises a dirty
 * flag. Update then saves progress once and clears the flag, so many change events during one drag
 * cost one save.
 */
using UnityEngine;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.UI.Advanced;
using Font = LanteTra.UI.Font;

namespace DB.GUI.MainMenu.Tiles.Settinings
{
	public class Audio : Tile
	{
		public Audio() : base(Tile.TileSize.tall)
		{
			back.SetSprite(atlas["tile.back.audio"]);

			Element header		= new TexturedRect().Style("width:100%;height:0.0697sh;top:0px;color:#000c;").AppendTo(back);
			Element headerLabel	= new Label(new ScreenHeight(0.046f), Font.TextAlign.center, Font.TextVAlign.top).SetText(Localization.GetString("mainMenu.settings.audio.title")).Style("width:100%;top:0.005sh;").AppendTo(header);

			Element music_ = new Label(new ScreenHeight(0.05f), Font.TextAlign.left, Font.TextVAlign.top).SetText(Localization.GetString("garage.burger.audio.music")).Style("width:85%;height:0.05sh;center:0px;top:0.09sh;").AppendTo(back);

			SettiningFloatSlider music = new SettiningFloatSlider(0, 1, Config.audio.music);
			music.Style("top:0.15sh;center:0px;width:90%;").AppendTo(back);


			Element cars_ = new Label(new ScreenHeight(0.05f), Font.TextAlign.left, Font.TextVAlign.top).SetText(Localization.GetString("garage.burger.audio.cars")).Style("width:85%;height:0.05sh;center:0px;top:0.24sh;").AppendTo(back);

			SettiningFloatSlider cars = new SettiningFloatSlider(0, 1, Config.audio.cars);
			cars.Style("top:0.30sh;center:0px;width:90%;").AppendTo(back);

			Element env_ = new Label(new ScreenHeight(0.05f), Font.TextAlign.left, Font.TextVAlign.top).SetText(Localization.GetString("garage.burger.audio.env")).Style("width:85%;height:0.05sh;center:0px;top:0.39sh;").AppendTo(back);

			SettiningFloatSlider env = new SettiningFloatSlider(0, 1, Config.audio.environment);
			env.Style("top:0.45sh;center:0px;width:90%;").AppendTo(back);

			music.onChange += delegate(FloatSlider s, float v)
			{
				MusicManager.globalVolume = v;
				Config.audio.music = v;
				isChanged = true;
			};
			cars.onChange += delegate(FloatSlider s, float v)
			{
				// Only the stored value changes here; this tile sets no manager volume for cars.
				Config.audio.cars = v;
				isChanged = true;
			};
			env.onChange += delegate(FloatSlider s, float v)
			{
				SoundManager.interfaceVolume = v;
				Config.audio.environment = v;
				isChanged = true;
			};
		}

		private bool	isChanged = false;

		/// <summary>
		/// Saving waits for Update. For example, three onChange events before the next Update lead
		/// to a single GameProgress.Save call.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if (isChanged)
			{
				GameProgress.Save();
				isChanged = false;
			}
		}

	}
}

using System;
using DB.GUI.Controllers;
using DB.GUI.Garage.Painting;
using DB.GUI.Garage.Settings;
using DB.GUI.Garage.Settings.Gearbox;
using DB.GUI.Garage.Settings.Nitro;
using DB.GUI.Garage.Settings.Pressure;
using DB.GUI.Garage.Styling;
using DB.GUI.Garage.Tuning;
using DB.GUI.Garage.Vinyl.Base;
using DB.GUI.Garage.Wheels;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage
{
	/// <summary>
	/// The car menu of the garage: tiles that open the selected car's tuning, painting, styling,
	/// wheels, vinyls and settings. The tuning tile comes first, in the middle row's left.
	/// </summary>
	public class Menu_Car : Menu
	{
		public Menu_Car(LanteTra.Environment environment) : base(environment)
		{
			CreateTile(0, "menu.car.tuning.title", "Tuning", () => Push(() => new MenuTuningTree(environment, 0)));
			CreateTile(1, "menu.car.painting.title", "Painting", () => Push(() => new PaintingTool()));
			CreateTile(2, "menu.car.styling.title", "Styling", () => Push(() => new StylingTool()));
			CreateTile(3, "menu.car.wheels.title", "Wheels", () => Push(() => new WheelTB()));
			CreateTile(4, "menu.car.vinyl.title", "Vinyls", () => Push(() => new VinylTB()));
			CreateTile(5, "menu.car.settings.title", "Settings", () => Push(() => new Menu_Car(environment, true)));
		}

		/// <summary>
		/// The car's settings menu: SettingsTB is only the base of the three setting tools, so the
		/// settings tile opens this choice of them.
		/// </summary>
		Menu_Car(LanteTra.Environment environment, bool settings) : base(environment)
		{
			CreateTile(0, "menu.car.settings.gearbox", "Gearbox", () => Push(() => new GearboxTB()));
			CreateTile(1, "menu.car.settings.nitro", "Nitro", () => Push(() => new NitroTB()));
			CreateTile(2, "menu.car.settings.pressure", "Pressure", () => Push(() => new PressureTB()));
		}

		void CreateTile(int index, string titleKey, string fallback, Action open)
		{
			const int perRow = 3;
			TexturedRect tile = Tile(container, titleKey, fallback, "width:0.4sh;height:0.25sh;", open);
			tile.center = new ScreenHeight((index % perRow - (perRow - 1) / 2f) * 0.45f);
			tile.top = new ScreenHeight(0.22f + (index / perRow) * 0.3f);
		}

		/// <summary>A menu tile with its title that runs open when tapped.</summary>
		internal static TexturedRect Tile(Element parent, string titleKey, string fallback, string style, Action open)
		{
			// Drawn in its colour (a plain Rect draws nothing), so `tree` shows where to tap.
			TexturedRect tile = new TexturedRect()
				.SetName(titleKey)
				.Style(style + "color:#16171be6;")
				.OnTap((s, e) => open())
				.AppendTo(parent) as TexturedRect;
			new Label(new ScreenHeight(0.045f), Font.TextAlign.center, Font.TextVAlign.middle)
				.SetText(Localization.GetStringOrNull(titleKey) ?? fallback)
				.Style("width:90%;height:100%;center:0px;")
				.IgnoreEvents(true)
				.AppendTo(tile);
			return tile;
		}

		/// <summary>The tools open only while the garage lets the toolkit change.</summary>
		internal static void Push(Func<Toolkit> create)
		{
			OwnerGarage gui = OwnerGarage.current;
			if (gui != null && gui.allowToolkitChange)
				gui.PushToolkit(create());
		}
	}
}

using System;
using DB.GUI.Controllers;
using DB.GUI.Garage.Perks;
using DB.GUI.Garage.Quests;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage
{
	/// <summary>
	/// The character menu of the garage: tiles that open the skills, statistics, achievements and
	/// tasks menus. In the level-up training only the skills tile answers (TrainBlockCharacter).
	/// </summary>
	public class Menu_Character : Menu
	{
		readonly Rect skillsTile;
		readonly Rect[] otherTiles;

		public Menu_Character(LanteTra.Environment environment) : base(environment)
		{
			skillsTile = CreateTile(0, 4, "menu.char.skills.title", "Skills", () => Push(() => new MenuPerks(environment)));
			otherTiles = new Rect[]
			{
				CreateTile(1, 4, "menu.char.statistic.title", "Statistics", () => Push(() => new MenuStatistic(environment))),
				CreateTile(2, 4, "menu.char.achiviments.title", "Achievements", () => Push(() => new MenuAchivements(environment))),
				CreateTile(3, 4, "menu.char.task.title", "Tasks", () => Push(() => new QuestTB(environment, null, true)))
			};
		}

		/// <summary>Level-up training: everything but the skills tile is locked.</summary>
		public void TrainBlockCharacter()
		{
			foreach (Rect tile in otherTiles)
			{
				tile.IgnoreEvents(true);
				tile.opacity = 0.4f;
			}
		}

		Rect CreateTile(int index, int count, string titleKey, string fallback, Action open)
		{
			// Drawn in its colour (a plain Rect draws nothing), so `tree` shows where to tap.
			Rect tile = new TexturedRect()
				.SetName(titleKey)
				.Style("width:0.4sh;height:0.4sh;middle:0px;color:#16171be6;")
				.OnTap((s, e) => open())
				.AppendTo(container) as Rect;
			tile.center = new ScreenHeight((index - (count - 1) / 2f) * 0.45f);
			new Label(new ScreenHeight(0.045f), Font.TextAlign.center, Font.TextVAlign.middle)
				.SetText(Localization.GetStringOrNull(titleKey) ?? fallback)
				.Style("width:90%;height:100%;center:0px;")
				.IgnoreEvents(true)
				.AppendTo(tile);
			return tile;
		}

		static void Push(Func<Toolkit> create)
		{
			OwnerGarage gui = OwnerGarage.current;
			if (gui != null && gui.allowToolkitChange)
				gui.PushToolkit(create());
		}
	}
}

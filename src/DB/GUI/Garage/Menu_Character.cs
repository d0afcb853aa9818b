using System;
using DB.GUI.Controllers;
using DB.GUI.Garage.Perks;
using DB.GUI.Garage.Quests;
using LanteTra.UI;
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
			skillsTile = CreateTile(0, 4, "menu.char.skills.title", "Skills", () => Menu_Car.Push(() => new MenuPerks(environment)));
			otherTiles = new Rect[]
			{
				CreateTile(1, 4, "menu.char.statistic.title", "Statistics", () => Menu_Car.Push(() => new MenuStatistic(environment))),
				CreateTile(2, 4, "menu.char.achiviments.title", "Achievements", () => Menu_Car.Push(() => new MenuAchivements(environment))),
				CreateTile(3, 4, "menu.char.task.title", "Tasks", () => Menu_Car.Push(() => new QuestTB(environment, null, true)))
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
			Rect tile = Menu_Car.Tile(container, titleKey, fallback, "width:0.4sh;height:0.4sh;middle:0px;", open);
			tile.center = new ScreenHeight((index - (count - 1) / 2f) * 0.45f);
			return tile;
		}
	}
}

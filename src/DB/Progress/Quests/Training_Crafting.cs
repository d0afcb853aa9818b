using System;
using DB.Activty;
using DB.Boosters;
using DB.Cards;
using DB.Demonstration.DragRace;
using DB.Events;
using DB.GUI;
using DB.Land;
using LanteTra;
using LanteTra.Common;
using UnityEngine;

using DB.GUI.CityMap;
using DB.GUI.Controllers;
using DB.GUI.Divertissement;
// using DB.Race.Scripts.Stock; (no such namespace in this version)
using DB.GUI.BattleStock;
using DB.Environments;
using DB.Race.Scripts.Drag;
using DB.GUI.Popup;
using DB.GUI.Race.RaceEnded;
using DB.GUI.Garage.Tool;
using DB.GUI.Garage.Actions.CraftActionWindows;
using DB.Cars.Temporary;
// using DB.GUI.BattleStock.Tutorial; (no such namespace in this version)
using DB.GUI.Garage;
// using DB.Race.Scripts.Drag.Quest; (no such namespace in this version)
// using DB.Race.Scripts.Stock.Quest; (no such namespace in this version)
using DB.Progress;
using DB.Progress.Analitycs;
using DB.Progress.MetaData;
using DB.GUI.Raiting;

namespace DB.Progress.Quests
{
	/// <summary>
	/// Crafting tutorial quest; its Init currently adds nothing beyond the base.
	/// </summary>
	public class Training_Crafting:Quest
	{
		DialogWindow dialogWindow;
		int phase;

		public Training_Crafting():base(QuestID.raining_Crafting)
		{

		}

		bool dialogInited;
		public override void Init ()
		{
			base.Init ();


		}
	}
}

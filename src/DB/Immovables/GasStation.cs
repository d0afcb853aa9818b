/*
 * Gas station building that stores up to FuelCapacity (3) fuel units. It adds one unit whenever
 * Application.localTime passes nextReward and then restarts the 20-unit timer. TakeReward moves as
 * much stored fuel as the player's tank has room for. The stored count is saved and loaded
 * alongside the base fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DB.GUI.Immovables;
using LanteTra;
using LanteTra.Common;

namespace DB.Immovables
{
	public class GasStation : Immovable
	{
		public GasStation()
		{
			_icon = @"icon.gasStation";
			_currentLevel = 0;
			_nextReward = Application.localTime + 1 * 20;
			fuelCount = 0;
		}

		public override RightMenu ShowMenu()
		{
			return new DB.GUI.Immovables.GasStation(this);
		}

		public override string GetLevelDescription(int level)
		{
			return Localization.GetString("immovable.gasStation.levelDesc." + level);
		}

		public override string GetRevardString()
		{
			return string.Format("<* e=fuel;> {0}", fuelCount);
		}

		int fuelCount;

		public int FuelCapacity()
		{
			return 3;
		}

		public override void TakeReward()
		{
			if (!_ready)
				return;
			int margin = Progress.PlayerState.maxFuel - Progress.PlayerState.fuel;
			if (margin == 0)
				return;
			// Example: with fuelCount 3 and room for 2, the player gets 2, 1 unit stays stored,
			// and the station stays ready.
			int sheldReward = fuelCount;
			if (sheldReward > margin)
				sheldReward = margin;
			//Случай когда был прогрессинг, но blockReward процветал.
			if (fuelCount == FuelCapacity())
			{
				_nextReward = Application.localTime + 1 * 20;
			}
			fuelCount -= sheldReward;
			if (fuelCount == 0)
				_ready = false;
			Progress.PlayerState.AddFuel(sheldReward);
		}

		public override void Update()
		{
			base.Update();
			//Blocking watch for reward 
			int sheldCount = FuelCapacity();
			if (fuelCount != sheldCount)
			{
				// Each added unit resets the timer to 20 ahead of now, so the loop ends after one
				// pass; an Update adds at most one unit however much time has passed.
				while (nextReward <= Application.localTime)
				{
					fuelCount++;
					_nextReward = Application.localTime + 1 * 20;
					_ready = true;
					if (fuelCount == sheldCount)
					{
						break;
					}
				}
			}
		}

		public override void ParceJSON(Dictionary<string, object> root)
		{
			base.ParceJSON(root);
			// The stored fuel is saved with the station; a save without it holds none.
			fuelCount = root.GetInt("fuel", 0);
			_ready = fuelCount > 0;
		}

		public override void ToJSON(StringBuilder stream)
		{
			base.ToJSON(stream);
			// The stored fuel goes inside the object the base has closed.
			stream.Length--;
			stream.Append(",\"fuel\":").Append(fuelCount).Append('}');
		}
	}
}

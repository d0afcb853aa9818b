/*
 * Tire shop building that opens the TireService menu; its reward turns ready once
 * Application.localTime passes a time set 12844 ahead at construction, unless a loaded save
 * replaces it.
 */
using System.Text;
using DB.GUI.Immovables;
using LanteTra;
using LanteTra.Common;

namespace DB.Immovables
{
	public class TireShop : Immovable
	{
		public TireShop()
		{
			_icon = @"icon.tireShop";
			_nextReward = Application.localTime + 12844;
		}

		public override RightMenu ShowMenu()
		{
			return new DB.GUI.Immovables.TireService(this);
		}

		public override string GetLevelDescription(int level)
		{
			return Localization.GetString("immovable.tireShop.levelDesc." + level);
		}

		public override void Update()
		{
			base.Update();
			//Blocking watch for reward 
			if (!_ready)
			{
				if (_nextReward <= Application.localTime)
				{
					_ready = true;
				}
			}
		}
	}
}

/*
 * Parts shop building with its icon, menu and localized level text. It cannot be bought, and its
 * reward turns ready once Application.localTime passes a time set 15320 ahead at construction.
 */
using System.Text;
using DB.GUI.Immovables;
using LanteTra;
using LanteTra.Common;

namespace DB.Immovables
{
	public class PartShop : Immovable
	{
		public PartShop()
		{
			_icon = @"icon.partsShop";
			_nextReward = Application.localTime + 15320;
		}

		public override RightMenu ShowMenu()
		{
			return new DB.GUI.Immovables.PartShop(this);
		}

		public override bool CheckBuyAbility()
		{
			return false;
		}

		public override string GetLevelDescription(int level)
		{
			return Localization.GetString("immovable.partShop.levelDesc." + level);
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

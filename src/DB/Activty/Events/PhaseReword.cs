/*
 * Builds phase rewards from JSON data. ParseJSON reads type, param and count into
 * EventRewardInitData, and PhaseReward.Create turns that into a Silver, Gold or Resource reward,
 * which callers apply and display through the virtual members.
 */
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using LanteTra.Common;

namespace DB.Activty.Events 
{
	public struct EventRewardInitData
	{
		public EventRewardType type;
		public int param;
		public int count;

		public static EventRewardInitData ParseJSON(Dictionary<string, object> root)
		{
			var parce = new EventRewardInitData();

			parce.count = root.GetInt("count", 0);
			parce.param = root.GetInt("param", 0);
			parce.type = (EventRewardType)root.GetInt("type", 0);

			return parce;
		}
	}

	public abstract class PhaseReward 
	{
		public readonly EventRewardType type;
		public readonly int count;

		public PhaseReward(EventRewardType type, int count)
		{
			this.type = type;
			this.count = count;
		}

		public virtual void Applay()
		{

		}

		public virtual void SetTexture(TexturedRect target, Label desc)
		{
			
		}
		
		public abstract string hintText
		{
			get;
		}

		public static PhaseReward Create(EventRewardInitData initData)
		{
			switch(initData.type)
			{
				case EventRewardType.silver: return new Silver(initData.count);
				case EventRewardType.gold: return new Gold(initData.count);
				// param is read only for resource rewards, where it is cast to the ResourceID.
				case EventRewardType.resources: return new Resource((ResourceID)initData.param, initData.count);
			}

			// Any type not matched above, including unknown values read from JSON, gives a fixed
			// reward of 1500 silver.
			return new Silver(1500);
		}

	}
}

using System;
using System.Collections.Generic;
using System.Text;
using DB.Events;
using DB.GUI.Immovables;
using LanteTra;
using LanteTra.Common;
namespace DB.Immovables
{
	/// <summary>
	/// Base for the five owned buildings; their order in list is also their order in saved state.
	/// </summary>
	public abstract class Immovable
	{
		public const int _Count = 5;

		public static Immovable[] list;
		static bool updateRegistered;
		public static void Load(Dictionary<string, object> root)
		{
			list = new Immovable[_Count] {
                new GasStation(),
                new TireShop(),
                new CarWash(),
                new AutoService(),
                new PartShop()
            };
			// Fewer saved entries than buildings leave the rest at constructor defaults; more than
			// five would overrun list.
			List<object> state = root.GetArray("state", _Count);
			for (int i = 0; i < state.Count; i++)
			{
				list[i].ParceJSON(state.GetJSON(i));
			}
			// The progress loads on every profile start; the buildings' timer is registered once
			// and works on whichever list is loaded.
			if (updateRegistered)
				return;
			updateRegistered = true;
			// The update body runs at most once per change of localTime, not every frame.
			int lastTime = LanteTra.Application.localTime;
			var upObj = new UpdatableObject((float dT) =>
			{
				if (lastTime == LanteTra.Application.localTime)
					return;
				lastTime = LanteTra.Application.localTime;
				for (int i = 0; i < list.Length; i++)
				{
					list[i].Update();
				}
			});
			Application.RegisterUpdatableObject(upObj);
		}
		/// <summary>
		/// Writes {"state":[...]} in list order, matching what Load reads back by index.
		/// </summary>
		public static void Save(StringBuilder stream)
		{
			stream.Append('{');
			stream.Append("\"state\":[");
			for (int i = 0; i < list.Length; i++)
			{
				if (i != 0)
				{
					stream.Append(',');
				}
				list[i].ToJSON(stream);
			}
			stream.Append(']');
			stream.Append('}');
		}

		protected string _icon;
		public string icon { get { return _icon; } }

		protected int _currentLevel;
		public int currentLevel { get { return _currentLevel; } }

		protected int _nextReward;
		public int nextReward { get { return _nextReward; } }

		protected bool _ready;
		public bool ready { get { return _ready; } }

		/// <summary>
		/// UpgradeEvent
		/// </summary>
		public event Action<Immovable> onUppgrade;

		public virtual bool CheckBuyAbility()
		{
			return true;
		}

		/// <summary>
		/// Попробовать улучшить (евент)
		/// </summary>
		/// <returns></returns>
		public virtual bool TryUpgrade()
		{
			// Level 6 is the cap. Going from 0 to 1 counts as buying, any later step as an
			// upgrade.
			if (_currentLevel == 6)
				return false;
			_currentLevel++;
			if (_currentLevel == 1)
			{
				Events.Manager.Immovable_Bought(this);
			}
			else
			{
				Events.Manager.Immovable_Upgrade(this);
			}
			if (onUppgrade != null)
				onUppgrade(this);
			return true;
		}

		/// <summary>
		/// Возможно не нужное
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public virtual string GetLevelDescription(int level)
		{
			return @"empty Desc";
		}

		/// <summary>
		/// Награда
		/// </summary>
		/// <returns></returns>
		public virtual string GetRevardString()
		{
			return @"???";
		}

		/// <summary>
		/// Взять награду
		/// </summary>
		public virtual void TakeReward() { }

		public virtual void Update() { }

		/// <summary>
		/// PopUP меню
		/// </summary>
		/// <returns></returns>
		public virtual RightMenu ShowMenu()
		{
			return null;
		}

		public virtual void ParceJSON(Dictionary<string, object> root)
		{
			// Only level and nextReward are saved here (the gas station adds its fuel); _ready is
			// recomputed by Update from nextReward.
			_currentLevel = root.GetInt("level");
			_nextReward = root.GetInt("nextReward");
		}

		public virtual void ToJSON(StringBuilder stream)
		{
			stream.Append(@"{");
			stream.Append("\"level\":").Append(_currentLevel);
			stream.Append(",\"nextReward\":").Append(_nextReward);
			stream.Append(@"}");
		}
	}
}

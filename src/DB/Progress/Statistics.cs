using LanteTra;
using LanteTra.Common;
using DB.Progress.Statistic;
using System.Collections.Generic;

namespace DB.Progress
{
	/// <summary>
	/// Класс для управления статистикой игрока
	/// </summary>
	public static class Statistics
	{
        public static int ingameTime;
		/// <summary>
		/// Статистика по ресурсам
		/// </summary>
		public static Statistic.Resources resources;
		/// <summary>
		/// Статистика по сундукам
		/// </summary>
		public static Chests chest;
		/// <summary>
		/// Статистика по заездам
		/// </summary>
		public static Races race;

		/// <summary>
		/// Инициализация статистики
		/// </summary>
		public static void Init()
		{
			resources.BindEvents();
			chest.BindEvents();
			race.BindEvents();
		}

		/// <summary>
		/// Послать событие об изменении значения статистики 
		/// </summary>
		/// <param name="part"> Раздел </param>
		/// <param name="value"> Значение </param>
		public static void ValueChanged(StatisticPartition part, StatisticValues value)
		{
			DB.Events.Manager.Statistic_Changed(part, value);
		}

		/// <summary>
		/// Each section is rebuilt as a fresh object on every load; the old ones stop counting, and
		/// Init binds the new ones.
		/// </summary>
		public static void Load(Dictionary<string, object> json)
		{
			if (Statistics.race != null)
			{
				resources.UnbindEvents();
				chest.UnbindEvents();
				Statistics.race.UnbindEvents();
			}
			var common = json.GetJSON("common", 10);
			ingameTime = common.GetInt("ingameTime", 0);

			var res = json.GetJSON("res", 10);
			resources = new Progress.Statistic.Resources();
			resources.Load(res);

			var chst = json.GetJSON("chst", 10);
			chest = new Chests();
			chest.Load(chst);

			var race = json.GetJSON("race", 10);
			Statistics.race = new Races();
			Statistics.race.Load(race);
		}

		/// <summary>
		/// Each part writes only fields, and the braces are added here. Every section after the
		/// first starts with a comma.
		/// </summary>
		public static void Save(System.Text.StringBuilder stream)
		{
			stream.Append('{');
            {
                stream.Append("\"common\":{");
                stream.Append("\"ingameTime\":").Append(ingameTime);
                stream.Append('}');
            }
            {
				stream.Append(",\"res\":{");
				resources.Save(stream);
				stream.Append('}');
			}
            {
                stream.Append(",\"chst\":{");
                chest.Save(stream);
                stream.Append('}');
            }
            {
                stream.Append(",\"race\":{");
                race.Save(stream);
                stream.Append('}');
            }

			stream.Append('}');
		}

		/// <summary>
		/// Adds one unit of in-game time per call; the unit depends on how often the caller invokes
		/// it.
		/// </summary>
		public static void Update()
		{
			++ingameTime;
		}
	}
}

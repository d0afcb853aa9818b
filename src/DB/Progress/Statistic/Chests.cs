using UnityEngine;
using System.Collections.Generic;
using DB.Events;
using System;
using System.Text;

using LanteTra;
using LanteTra.Common;
using LanteTra.Network;

namespace DB.Progress.Statistic
{
	/// <summary>
	/// Chest statistics, saved under the short keys opn and win: chests opened, and chests won in
	/// races (put into the storage), counted from the chest events.
	/// </summary>
	public class Chests
	{
		
		public int opened { get; private set; }
		public int win { get; private set; }

		public void Load(Dictionary<string, object> json)
		{
			opened = json.GetInt("opn", 0);
			win = json.GetInt("win", 0);
		}
		/// <summary>
		/// Writes bare fields without braces; the caller wraps them.
		/// </summary>
		public void Save(StringBuilder stream)
		{
			stream.Append("\"opn\":").Append(opened);
			stream.Append(",\"win\":").Append(win);
		}
		public void BindEvents()
		{
			Manager.onChest_Opened -= ChestOpened;
			Manager.onChest_Opened += ChestOpened;
			Manager.onChest_AddedToStorage -= ChestWon;
			Manager.onChest_AddedToStorage += ChestWon;
		}

		public void UnbindEvents()
		{
			Manager.onChest_Opened -= ChestOpened;
			Manager.onChest_AddedToStorage -= ChestWon;
		}

		void ChestOpened(Chests_Opened evnt)
		{
			opened++;
		}

		void ChestWon(Chests_AddedToSlot evnt)
		{
			win++;
		}
	}
}

/*
 * Event payloads for the roulette: one carries whether the free spin is open, the other carries a
 * list of weighted reward entries.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Progress.Rewards;
using LanteTra.UI;
using UnityEngine;
using DB.Roulette;

namespace DB.Events
{
	public class Roulette_FreeChanged : GameEvent
	{
		public readonly bool opened;

		public Roulette_FreeChanged(bool opened)
		{
			this.opened = opened;
		}
	}

	public class Roulette_SetCustomList : GameEvent
	{
		public List<RandomStruct> list;

		public Roulette_SetCustomList(List<RandomStruct> list)
		{
			this.list = list;
		}
	}
}

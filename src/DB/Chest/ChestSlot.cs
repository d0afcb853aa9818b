/*
 * Keeps one storage slot whose chest moves from empty to full to openning to opened and back to
 * empty. A slot is rebuilt from a parsed dictionary and written by ToJSON under the same keys.
 * SetChest fills an empty slot and BeginOpening starts the timer. Update switches the slot to
 * opened once Application.localTime reaches _openingTime, and Open hands out the loot and clears
 * the slot. Each of these transitions raises the static onSlotChanged event, which all slots
 * share.
 */
using System.Collections.Generic;
using System;

using LanteTra;
using LanteTra.Common;
using DB.Progress;

namespace DB.Chest
{
	public class ChestSlot
	{
		// SLOT state
		ChestSlotState _state;

		// OPENING state 
		int _openingTime;

		// FULL state
		int _seed;
		int _tier; // from 1 to 4
		/// <summary>
		/// Null while the slot is empty. BeginOpening and Open call into it without a check, so it
		/// must be set in the full and opened states.
		/// </summary>
		Chest _chest;

		// index immutable
		public readonly int index;



		/// <summary>
		/// Keys that are missing fall back to their defaults, and any stored tier below 1,
		/// including an absent one, becomes 1. A chest object is built only when the stored type is
		/// not undefined.
		/// </summary>
		public ChestSlot(int index, Dictionary<string, object> root)
		{
			this._state = (ChestSlotState)root.GetInt("state", 0);
			var type = (ChestType)root.GetInt("chest", -1);


			this._openingTime = root.GetInt("time", 0);
			this._seed = root.GetInt("seed", 0);
			this._tier = root.GetInt("tier", 0);
			if (_tier < 1) _tier = 1;

			this.index = index;
			if (type != ChestType.undefined)
				_chest = Chest.Create(type, this._seed, this._tier);
		}




		public static event Action<ChestSlot> onSlotChanged;
		
		public ChestSlotState state { get { return this._state; } }
		public int openingDelay
		{
			get
			{
				return _openingTime - Application.localTime;
			}
		}

		/// <summary>
		/// Starts at 20 and adds one per whole five minutes left. With 3600 s remaining, 3600 / 300
		/// = 12, so the price is 32.
		/// </summary>
		public int openingPrice { get
			{
				var totalTimeSecs = (_openingTime - Application.localTime);
				int total_mins = totalTimeSecs / 300;
				return 20 + total_mins;
			}
		}


		// rewarded_ad: 25 - 90 минут
		public int advertisementBonus
		{
			// Gives about 29% of the remaining minutes, rounded and kept between 25 and 90. With
			// 120 min left, 120 * 0.29 + 0.5 = 35.3 gives 35. With 360 min left the 104 it
			// computes is cut to 90.
			get
			{
				var totalTimeMins = (_openingTime - Application.localTime) / 60;
				int toReduce = (int)((totalTimeMins) * 0.29f + 0.5);
				if (toReduce < 25) toReduce = 25;
				if (toReduce > 90) toReduce = 90;
				return toReduce;
			}
		}
		public int seed { get { return this._seed; } }
		public int tier { get { return this._tier; } }
		public Chest chest { get { return this._chest; } }





		public void Update()
		{
			switch (_state)
			{
				case ChestSlotState.openning:
					if (_openingTime <= Application.localTime)
					{
						this._state = ChestSlotState.opened;

						if (onSlotChanged != null)
							onSlotChanged(this);

						GUI.ToastMessage.Create(Localization.GetString("storage.chests.opened"), GUI.ToastIcon.chests);
					}
					break;
			}
		}


		// после просмотра говнорекламы - отнимаем время
		public void AdvTimeBonus()
		{
			// The bonus is in minutes, so it is multiplied by 60 before being taken off the
			// second-based opening time.
			this._openingTime -= advertisementBonus * 60;
			GameProgress.ForseSave();
		}



		public void BeginOpening()
		{
			if (this._state != ChestSlotState.full) return;

			this._state = ChestSlotState.openning;

			this._openingTime = Application.localTime + _chest.GetOpeningTime() - 1;

			if (onSlotChanged != null)
				onSlotChanged(this);

			GameProgress.ForseSave();
		}

		// Force opening
		public void ForcedOpen()
		{
			this._state = ChestSlotState.opened;

			if (onSlotChanged != null)
				onSlotChanged(this);
		}


		public void Open()
		{
			// Если сундук в слоте не есть в состоянии "Открыт" то мы ничего не лутаем
			if (this._state != ChestSlotState.opened) return;


			// Открываем сундук
			_chest.Open(OpenChestSource.storage, null);

			// сбрасываем слот
			this._state = ChestSlotState.empty;
			this._chest = null;

			if (onSlotChanged != null)
				onSlotChanged(this);
		}

		// Set new chest in empty slot
		public void SetChest(Chest chest, int tier)
		{
			// Если сундук в слоте не есть в состоянии "пустой" то мы ничего не меняем
			if (this._state != ChestSlotState.empty) return;

			// Генерим сидку для лута
			this._seed = LanteTra.Tools.Unity.Common.GenerateRandomSeed();


			// читаем сундук
			this._chest = chest;
			this._tier = tier;

			// Menav в полный слот
			this._state = ChestSlotState.full;

			if (onSlotChanged != null)
				onSlotChanged(this);
		}




		public void ToJSON(System.Text.StringBuilder stream)
		{
			stream.Append("{")
				.Append("\"state\":").Append((int)this._state);

			// Chest, time, seed and tier are written only when a chest is present. Reading such an
			// entry back makes the constructor use its defaults, so the tier comes back as 1.
			if (this.chest != null)
			{
				stream.Append(",\"chest\":").Append((int)this.chest.type)
				.Append(",\"time\":").Append(this._openingTime)
				.Append(",\"seed\":").Append(_seed)
				.Append(",\"tier\":").Append(_tier);
			}
			
			stream.Append("}");
		}
	}
}

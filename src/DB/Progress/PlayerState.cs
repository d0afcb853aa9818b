/*
 * Keeps the player's currencies, experience and level, fuel and account tier in static fields,
 * reading them from a key/value dictionary in Load and writing the same keys as a JSON object in
 * Save. Init clears the state-change subscribers and Load then subscribes StandartHandler and the
 * perk handler, so Init is called first. Changes go through RiseChangeEvent, which notifies
 * listeners; StandartHandler turns level changes into quests and metrics. Fuel spent below the cap
 * refills over time in Update, and learned perks raise the cap and shorten the refill period.
 */
using LanteTra;
using LanteTra.Common;
using LanteTra.Develop;
using DB.Activty;
using DB.GUI.Controls;
using DB.GUI;
using DB.GUI.Rewards;
using DB.Events;
using System.Collections.Generic;
using DB.Cars;
using DB.Progress;
using DB.Boosters;

namespace DB.Progress{
	static public class PlayerState{
		private const int levelsCount = 25;
		static public ulong userID;
		/// <summary>
		/// Experience needed to leave each level: index L holds the total exp at which level L
		/// becomes L+1, and the last slot is a sentinel.
		/// </summary>
		static public int[] expaMargin;
		public enum State {
			silver,
			gold,
			fuel,
			unlimitedFuel,
			expa,
			level,
			maxFuel,
			accauntType,
			// Silver (the money upgrades are paid with) under the name some callers use.
			energy = silver
		};

		static public int level		{ get; private set; }
		static public int exp		{ get; private set; }
		static public int silver	{ get; private set; }
		static public int gold		{ get; private set; }
		static public int fuel		{ get; private set; }
		static public int maxFuel	{ get; private set; }
		static public int fuelRestore { get; private set; }

		static public AccauntType accauntType{ get; private set; }
		static public int nextReward{ get; private set; }
		static public bool fuelUnlimited	{ get; private set; }


		/// <summary>
		/// Refill period per fuel unit; UpdateFuelRestoreTimeout replaces this value with 540 minus
		/// perk bonuses.
		/// </summary>
		static public int fuelRestoreTime = 360;

		static public event System.Action<State, int> onStateChange;

		static public void Init(){
			onStateChange = null;
		}

		/// <summary>
		/// Missing keys fall back to the defaults given. maxFuel and fuelRestoreTime are not read;
		/// UpdateMaxFuel and UpdateFuelRestoreTimeout compute them.
		/// </summary>
		static public void Load(Dictionary<string, object> json){
			silver = json.GetInt("silver", 0);
			gold = json.GetInt("gold", 0);
			exp = json.GetInt("exp", 0);
			level = json.GetInt("level", 1);
			fuel = json.GetInt("fuel", 8);
			fuelRestore = json.GetInt("fuelRestore", 0);
			fuelUnlimited = json.GetInt("unlimitedFuel", 0) == 1;
			accauntType = (AccauntType)json.GetInt("accauntType", 0);
			// The next-reward time is stored under the key "lastReeard", the same key Save writes.
			nextReward = json.GetInt("lastReeard", 0);

			onStateChange += StandartHandler;

			expaMargin = new int[levelsCount+1];
			for(int i = 0; i < levelsCount; i++){
				switch(i){
				case 0:
					expaMargin[i] = 0;
					break;
				case 1:
					expaMargin[i] = 100;
					break;
				default:
					// Example: level 2 gives 2*(1*(190+60)+120) = 740, and level 3 gives
					// 3*(2*(190+90)+120) = 2040.
					expaMargin[i] = i * ((i-1) * (190 + i * 30) + 120);
					break;
				}
			}
			// int.MaxValue ends the level-up loop at level 25 for any exp below int.MaxValue.
			expaMargin[levelsCount] = int.MaxValue;

			Manager.onCharacterPerkLerned += PerksLerned;
		}

		/// <summary>
		/// For target version 1013 the saved values are reset to a starting profile before Load
		/// reads them.
		/// </summary>
		static public void Migration(Dictionary<string, object> data, int toVersion){
			switch(toVersion){
			case 1013:
				data["level"] = 1;
				data["exp"] = 80;
				data["fuel"] = 8;
				data["silver"] = 1000;
				data["gold"] = 0;
				break;
			}
		}

		/// <summary>
		/// Handler exceptions are caught here and reported to DevTools and Metrics, so a failing
		/// listener does not interrupt the state change that raised it.
		/// </summary>
		static void RiseChangeEvent(State state, int delta = 0){
			try{
				onStateChange(state, delta);
			}catch(System.Exception e){
				var message = string.Concat("Player state `", state, "` uptate event exception.", e.Message);
				DevTools.Report(message, e.StackTrace, ReportLevel.error);
				Metrics.LogError(message, e.StackTrace);
				Metrics.LogEvent("issue", new MetricEventParam("playerUpdate", state));
			}
		}

		static void PerksLerned(Character_Perk_Lerned evnt){
			switch(evnt.perk){
			case PerkID.fuel_capacity_T1:
			case PerkID.fuel_capacity_T2:
			case PerkID.fuel_capacity_T3:
				UpdateMaxFuel();
				RiseChangeEvent(State.maxFuel);
				break;
			case PerkID.fuel_restore_T1:
				// fuelRestore is the time of the next refill, so subtracting moves that refill
				// earlier by the same 30, 50 or 70 that the perk removes from the period.
				fuelRestore -= (40+80) / 4;
				UpdateFuelRestoreTimeout();
				break;
			case PerkID.fuel_restore_T2:
				fuelRestore -= (80+120) / 4;
				UpdateFuelRestoreTimeout();
				break;
			case PerkID.fuel_restore_T3:
				fuelRestore -= (120+160) / 4;
				UpdateFuelRestoreTimeout();
				break;
			}
		}

		/// <summary>
		/// The base cap of 8 rises by 1, 2 and 3 per capacity tier, to at most 14. Fuel above the
		/// new cap is trimmed.
		/// </summary>
		static public void UpdateMaxFuel(){
			maxFuel = 8;
			if(Perk.IsLearned(PerkID.fuel_capacity_T1)) maxFuel += 1;
			if(Perk.IsLearned(PerkID.fuel_capacity_T2)) maxFuel += 2;
			if(Perk.IsLearned(PerkID.fuel_capacity_T3)) maxFuel += 3;
			if(fuel > maxFuel) fuel = maxFuel;
		}

		/// <summary>
		/// With all three tiers the period is 540 - 30 - 50 - 70 = 390.
		/// </summary>
		static public void UpdateFuelRestoreTimeout(){
			fuelRestoreTime = 540;
			if(Perk.IsLearned(PerkID.fuel_restore_T1)) fuelRestoreTime -= (40+80) / 4;
			if(Perk.IsLearned(PerkID.fuel_restore_T2)) fuelRestoreTime -= (80+120) / 4;
			if(Perk.IsLearned(PerkID.fuel_restore_T3)) fuelRestoreTime -= (120+160) / 4;
		}

		static public void GetAccauntReward(){
			// The next account reward becomes available 79200 after the current local time.
			nextReward = Application.localTime + 79200;
		}

		static public void Save(System.Text.StringBuilder stream){
			stream.Append('{');
			stream.Append("\"gold\":").Append(gold);
			stream.Append(",\"silver\":").Append(silver);
			stream.Append(",\"fuel\":").Append(fuel);
			stream.Append(",\"fuelRestore\":").Append(fuelRestore);
			stream.Append(",\"unlimitedFuel\":").Append(fuelUnlimited?1:0);
			stream.Append(",\"exp\":").Append(exp);
			stream.Append(",\"level\":").Append(level);
			stream.Append(",\"accauntType\":").Append((int)accauntType);
			stream.Append(",\"lastReeard\":").Append(nextReward);
			stream.Append('}');
		}

		/// <summary>
		/// Tiers only move up by enum order; a lower or equal type leaves everything unchanged.
		/// Upgrading makes the reward due now, fills fuel and forces a save.
		/// </summary>
		static public void SetAccauntType(AccauntType type){
			if(type <= accauntType)
				return;
			accauntType = type;
			nextReward = Application.localTime;
			RiseChangeEvent(State.accauntType, 1);
			fuel = maxFuel;
			GameProgress.ForseSave();
		}

		static public void AddSilver(int silverDelta, CurrencyStream stream){
			silver += silverDelta;
			RiseChangeEvent(State.silver, silverDelta);
			GameProgress.Save();
			// The stream reported is chosen from the sign of the delta: positive gives unknown_In,
			// zero or negative gives unknown_Out.
			if(silverDelta > 0)
				stream = CurrencyStream.unknown_In;
			else
				stream = CurrencyStream.unknown_Out;
			Social_Controller.active.RegisterCurrencyStream(stream, silverDelta);
		}

		static public void AddGold(int goldDelta){
			gold += goldDelta;
			RiseChangeEvent(State.gold, goldDelta);
			GameProgress.Save();
		}

		static public void AddExperiance(int dExpa){
			if(dExpa == 0)
				return;
			exp += dExpa;
			RiseChangeEvent(State.expa, dExpa);
			// Several levels can be gained in one call. Example: level 1 with 90 exp gains 700,
			// giving 790; 100 and 740 are passed, so the level becomes 3 and stops below 2040.
			// Each new level either queues its rewards for display or applies them at once.
			while(expaMargin[level] <= exp){
				level++;
				RiseChangeEvent(State.level, 1);
				var rewards = GetLevelupRewards(level);
				if(RewardAction.rewardAvailable)
					RewardAction.AddRewardToBegin(new DB.GUI.Rewards.LevelUp(level, rewards));
				else{
					foreach(var reward in rewards)
						reward.ApplayReward();
				}
			}
			GameProgress.Save();
		}

		static public LevelProgress GetLevelProgress(){
			// The bounds of the current level, from the previous threshold to the next, plus the
			// current exp.
			return new LevelProgress(expaMargin[level-1], expaMargin[level], exp);
		}

		static public void DecrementFuel(int count, Activity activity){
			// Only Cadet accounts without unlimited fuel actually lose fuel, but the resource
			// event is sent in every case.
			if(fuelUnlimited == false && accauntType == AccauntType.Cadet){
				// Update only refills while fuel is below the cap, so spending from a full tank
				// starts the timer one period from now.
				if(fuel == maxFuel){
					fuelRestore = Application.localTime + fuelRestoreTime;
				}
				fuel -= count;
				RiseChangeEvent(State.fuel, -count);
			}
			Manager.Resource_FuelDecrement(count, activity);
		}

		static public void AddFuel(int count){
			fuel += count;
			if(fuel > maxFuel)
				fuel = maxFuel;
			RiseChangeEvent(State.fuel, count);
		}

		static public void EnableUnlimitedFuel(){
			fuelUnlimited = true;
			fuel = maxFuel;
			RiseChangeEvent(State.unlimitedFuel);
		}

		static public void Update(){
			if(fuel < maxFuel && Application.localTime > fuelRestore){
				// One unit is added per elapsed period. Example: with a period of 540 and a refill
				// due 1200 ago, the loop adds 3 units, unless the cap is reached first.
				while(Application.localTime > fuelRestore && fuel < maxFuel){
					fuelRestore += fuelRestoreTime;
					fuel ++;
				}

				RiseChangeEvent(State.fuel);
			}
		}

		static public List<ProgressReward> GetLevelupRewards(int level){
			List<ProgressReward> retn = new List<ProgressReward>(10);

			// Skill points: 3 on multiples of 10, 2 on other multiples of 5, 1 otherwise.
			if(level % 10 == 0)
				retn.Add(new Rewards.SkillPoints(Rewards.AdditionSkillpointsSource.levelup, 3));
			else if(level % 5 == 0)
				retn.Add(new Rewards.SkillPoints(Rewards.AdditionSkillpointsSource.levelup, 2));
			else
				retn.Add(new Rewards.SkillPoints(Rewards.AdditionSkillpointsSource.levelup, 1));

			// Example at level 3: 5600 money and 15+6 = 21 gold, plus the fixed extras for levels
			// 3 to 5.
			retn.Add(new Rewards.Money(level * 1200 + 2000));
			if(level == 2)
				retn.Add(new Rewards.Gold(40));
			else
				retn.Add(new Rewards.Gold(15 + (level * 2)));
			switch(level){
			case 2: break;
			case 3:
				retn.Add(new Rewards.Fuel(2));
				retn.Add(new Rewards.Boosters(BoosterId.car_sport_fuel_T2, 2));
				break;
			case 4:
				retn.Add(new Rewards.Resources(ResourceID.metall, 3));
				retn.Add(new Rewards.Boosters(BoosterId.car_sport_fuel_T3, 2));
				retn.Add(new Rewards.Fuel(4));
				break;
			case 5:
				retn.Add(new Rewards.Resources(ResourceID.metall, 8));
				retn.Add(new Rewards.Resources(ResourceID.aluminium, 6));
				retn.Add(new Rewards.Boosters(BoosterId.car_nitro_capacity_T3, 2));
				retn.Add(new Rewards.Fuel(6));
				break;
			}
			return retn;
		}

		/// <summary>
		/// Only level events are handled; each one adds the level-2 training quest when it applies
		/// and logs a level-up metric with zero race count and game time.
		/// </summary>
		static void StandartHandler(State state, int delta){
			if(state != State.level)
				return;
			LevelUpHandler();
		}

		static void LevelUpHandler(){
			switch(level){
			case 2:
				Quests.Quest.AddQuest(new Progress.Quests.Training.LevelUp());
				break;
			}
			Metrics.LogEvent("pers.levelup",
				new MetricEventParam("level." + level,
					new MetricEventParam("race.count", 0),
					new MetricEventParam("game.time", 0)
				)
			);
		}
	}
}

/*
 * Defines the individual booster kinds, each a subclass of Booster that passes its id, target and
 * card tier to the base constructor. Before a race, IsAvailable uses the car and activity to
 * decide whether the booster may be used, and returns a localized reason when it may not.
 * BindToPlayer then calls the base binding. After that it either changes the player's physics at
 * once or subscribes a handler to a RaceMember or gearbox event. Most handlers scale a value
 * passed by ref, so the change reaches whoever raised the event.
 */
using DB.Cars;
using DB.GUI;
using DB.Race;
using DB.Activty;

namespace DB.Boosters {
	public class Car_Preheat_T3 : Booster {
		public Car_Preheat_T3 () : base (BoosterId.car_preheat_T3, BoosterTarget.car,CardsTier.legendary) {
			// The recipe pairs the value 15000 with three car_preheat_T2 boosters as material; the
			// other recipes below follow the same shape with their own tier and count.
			_recipe = new BoosterRecipe (15000, new BoosterRecipeMaterial (BoosterId.car_preheat_T2, 3));
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.onHeatingPreparing += OnHeatingPreparing;
		}

		/// <summary>
		/// Assigns 0.90 to preheat instead of scaling it, so a value written by an earlier handler
		/// is replaced. The activation is created only after the 0.75 timer delay, not when the
		/// value is set.
		/// </summary>
		void OnHeatingPreparing(ref HeatingParams evnt) {
		    evnt.preheat = 0.90f;
	        new LanteTra.Timer(0.75f, delegate {
	            new BoosterActivation(this);
	        }, "Car_Preheat_T3.OnHeatingPreparing");
		}

		/// <summary>
		/// Refused only in rollon_drag races; every other race type returns available without
		/// calling base.IsAvailable, so no base checks apply.
		/// </summary>
		public override BoosterAvailable IsAvailable (Car car, Activity activity) {
			if (activity.raceDefinition.type == RaceType.rollon_drag) {
				return new BoosterAvailable (false, LanteTra.Localization.GetString ("boosters.unavailable.heating"));
			}
			return new BoosterAvailable (true);
		}
	}
		
	public class Car_Nitro_Capacity_T1 : Booster {
		public Car_Nitro_Capacity_T1 () : base (BoosterId.car_nitro_capacity_T1, BoosterTarget.car, CardsTier.normal) {
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			// Applied once at bind time rather than through an event; the three tiers pass 1.33,
			// 1.75 and 2.35.
			player.physic.engine.SetNitroCapacityMultiplier(1.33f);
		}

		public override BoosterAvailable IsAvailable (Car car, Activity activity) {
			// A car with driveNitrous disabled cannot use any capacity tier; otherwise
			// base.IsAvailable decides.
			if (!car.driveNitrous.enabled) {
				return new BoosterAvailable(false, LanteTra.Localization.GetString("boosters.unavailable.nitro"));
			}
			return base.IsAvailable (car, activity);
		}
	}

	public class Car_Nitro_Capacity_T2 : Booster {
		public Car_Nitro_Capacity_T2 () : base (BoosterId.car_nitro_capacity_T2, BoosterTarget.car, CardsTier.special) {
			// Needs five T1 boosters, where the sport fuel, reaction and shifting recipes need
			// three.
			_recipe = new BoosterRecipe (5000, new BoosterRecipeMaterial (BoosterId.car_nitro_capacity_T1, 5));
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.physic.engine.SetNitroCapacityMultiplier(1.75f);
		}

		public override BoosterAvailable IsAvailable (Car car, Activity activity) {
			if (!car.driveNitrous.enabled) {
				return new BoosterAvailable(false, LanteTra.Localization.GetString("boosters.unavailable.nitro"));
			}
			return base.IsAvailable (car, activity);
		}
	}

	public class Car_Nitro_Capacity_T3 : Booster {
		public Car_Nitro_Capacity_T3 () : base (BoosterId.car_nitro_capacity_T3, BoosterTarget.car, CardsTier.legendary) {
			_recipe = new BoosterRecipe (15000, new BoosterRecipeMaterial (BoosterId.car_nitro_capacity_T2, 5));
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.physic.engine.SetNitroCapacityMultiplier(2.35f);
		}

		public override BoosterAvailable IsAvailable (Car car, Activity activity) {
			if (!car.driveNitrous.enabled) {
				return new BoosterAvailable(false, LanteTra.Localization.GetString("boosters.unavailable.nitro"));
			}
			return base.IsAvailable (car, activity);
		}
	}

	public class Car_SportFuel_T1 : Booster {
		public Car_SportFuel_T1 () : base (BoosterId.car_sport_fuel_T1, BoosterTarget.car, CardsTier.normal) {
			
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			// Adds an EnginePowerup modificator to the car's physics, not to the engine object the
			// nitro boosters use; the tiers pass 1.035, 1.07 and 1.14. There is no IsAvailable
			// override, so the base class decides availability.
			player.car.physic.AddModificator (new Physic.Car.Modificators.EnginePowerup(1.035f));
		}
	}

	public class Car_SportFuel_T2 : Booster {
		public Car_SportFuel_T2 () : base (BoosterId.car_sport_fuel_T2, BoosterTarget.car, CardsTier.special) {
			_recipe = new BoosterRecipe (5000, new BoosterRecipeMaterial (BoosterId.car_sport_fuel_T1, 3));
		}
			
		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.car.physic.AddModificator (new Physic.Car.Modificators.EnginePowerup(1.07f));
		}
	}

	public class Car_SportFuel_T3 : Booster {
		public Car_SportFuel_T3 () : base (BoosterId.car_sport_fuel_T3, BoosterTarget.car, CardsTier.legendary) {
			_recipe = new BoosterRecipe (15000, new BoosterRecipeMaterial (BoosterId.car_sport_fuel_T2, 3));
		}
			
		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.car.physic.AddModificator (new Physic.Car.Modificators.EnginePowerup(1.14f));
		}
	}
		
	public class Pers_Reaction_T1 : Booster {
		public Pers_Reaction_T1 () : base (BoosterId.pers_reaction_T1, BoosterTarget.character, CardsTier.normal) {
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.onStartTimingProcess += StartTimingProcess;
		}


		/// <summary>
		/// Scales the start timing passed by ref: a timing of 1.0 becomes 0.85 here, 0.70 with T2
		/// and 0.50 with T3.
		/// </summary>
		void StartTimingProcess(ref float timing) {
			timing *= 0.85f;
		}

		/// <summary>
		/// Both expert_drag and rollon_drag refuse the booster with the reaction message; any other
		/// race type is allowed without consulting base.IsAvailable.
		/// </summary>
		public override BoosterAvailable IsAvailable (Car car, Activity activity) {
			switch (activity.raceDefinition.type) {
				case RaceType.expert_drag:
				case RaceType.rollon_drag:
					return new BoosterAvailable(false, LanteTra.Localization.GetString("boosters.unavailable.reaction"));
			}
			return new BoosterAvailable(true);
		}
	}

	public class Pers_Reaction_T2 : Booster {
		public Pers_Reaction_T2 () : base (BoosterId.pers_reaction_T2, BoosterTarget.character, CardsTier.special) {
			_recipe = new BoosterRecipe (5000, new BoosterRecipeMaterial (BoosterId.pers_reaction_T1, 3));
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.onStartTimingProcess += StartTimingProcess;
		}

		void StartTimingProcess(ref float timing) {
			timing *= 0.70f;
		}

		public override BoosterAvailable IsAvailable (Car car, Activity activity) {
			switch (activity.raceDefinition.type) {
				case RaceType.expert_drag:
				case RaceType.rollon_drag:
					return new BoosterAvailable(false, LanteTra.Localization.GetString("boosters.unavailable.reaction"));
			}
			return new BoosterAvailable(true);
		}
	}

	public class Pers_Reaction_T3 : Booster {
		public Pers_Reaction_T3 () : base (BoosterId.pers_reaction_T3, BoosterTarget.character, CardsTier.legendary) {
			_recipe = new BoosterRecipe (15000, new BoosterRecipeMaterial (BoosterId.pers_reaction_T2, 3));
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.onStartTimingProcess += StartTimingProcess;
		}

		void StartTimingProcess(ref float timing) {
			timing *= 0.50f;
		}

		public override BoosterAvailable IsAvailable (Car car, Activity activity) {
			switch (activity.raceDefinition.type) {
				case RaceType.expert_drag:
				case RaceType.rollon_drag:
					return new BoosterAvailable(false, LanteTra.Localization.GetString("boosters.unavailable.reaction"));
			}
			return new BoosterAvailable(true);
		}
	}

	public class Pers_Shifting_T1 : Booster {
		public Pers_Shifting_T1 () : base (BoosterId.pers_shifting_T1, BoosterTarget.character, CardsTier.normal) {
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.physic.gearBox.onTimingProcessor += TimingProcessing;
		}

		/// <summary>
		/// Scales the gear-shift timing raised by the gearbox's onTimingProcessor: 0.5 becomes 0.4
		/// here, 0.275 with T2 and 0.1 with T3.
		/// </summary>
		void TimingProcessing(ref float timing) {
			timing *= 0.8f;
		}
	}

	public class Pers_Shifting_T2 : Booster {
		public Pers_Shifting_T2 () : base (BoosterId.pers_shifting_T2, BoosterTarget.character, CardsTier.special) {
			_recipe = new BoosterRecipe (5000, new BoosterRecipeMaterial (BoosterId.pers_shifting_T1, 3));
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.physic.gearBox.onTimingProcessor += TimingProcessing;
		}

		void TimingProcessing(ref float timing) {
			timing *= 0.55f;
		}
	}

	public class Pers_Shifting_T3 : Booster {
		public Pers_Shifting_T3 () : base (BoosterId.pers_shifting_T3, BoosterTarget.character, CardsTier.legendary) {
			_recipe = new BoosterRecipe (15000, new BoosterRecipeMaterial (BoosterId.pers_shifting_T2, 3));
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.physic.gearBox.onTimingProcessor += TimingProcessing;
		}

		void TimingProcessing(ref float timing) {
			timing *= 0.2f;
		}
	}

	public class Economy_Card_Open_T1 : Booster {
		public Economy_Card_Open_T1 () : base (BoosterId.economy_card_T1, BoosterTarget.character, CardsTier.normal) {
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.onRandomCardPreopen += RendomCardsPreopen;
		}

		/// <summary>
		/// Runs when the random-card screen is about to open. T1 preopens one card through
		/// PreopenCard, while T2 calls PreopenAllCard. The activation is created immediately with
		/// false as its second argument.
		/// </summary>
		private void RendomCardsPreopen(GUI.Race.RaceEnded.RandomCardScreen cardsScreen) {
			cardsScreen.PreopenCard ();
			new BoosterActivation (this, false);
		}

		/// <summary>
		/// Usable only when the activity hands out random cards; otherwise the randomCards message
		/// is returned.
		/// </summary>
		public override BoosterAvailable IsAvailable (Car car, Activity activity) {
			if (activity.cardsAreRandom)
				return new BoosterAvailable (true);
			else
				return new BoosterAvailable (false, LanteTra.Localization.GetString ("boosters.unavailable.randomCards"));
		}
	}
	
	public class Economy_Card_Open_T2 : Booster {
		public Economy_Card_Open_T2 () : base (BoosterId.economy_card_T2, BoosterTarget.character, CardsTier.special) {
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.onRandomCardPreopen += RendomCardsPreopen;
		}

		private void RendomCardsPreopen(GUI.Race.RaceEnded.RandomCardScreen cardsScreen) {
			cardsScreen.PreopenAllCard ();
			new BoosterActivation (this, false);
		}

		public override BoosterAvailable IsAvailable (Car car, Activity activity) {
			if (activity.cardsAreRandom)
				return new BoosterAvailable (true);
			else
				return new BoosterAvailable (false, LanteTra.Localization.GetString ("boosters.unavailable.randomCards"));
		}
	}

	public class Economy_Sponsor : Booster {
		public Economy_Sponsor () : base (BoosterId.economy_sponsor, BoosterTarget.character, CardsTier.normal) {
		}


		/// <summary>
		/// Adds nothing beyond the base binding and subscribes to no event.
		/// </summary>
		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
		}
	}
	
	public class Economy_Reward_Processing_T1 : Booster {
		public Economy_Reward_Processing_T1 () : base (BoosterId.economy_reward_processing_T1, BoosterTarget.character, CardsTier.normal) {
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.onFinalRewardProcessing += RewardProicessing;
		}

		/// <summary>
		/// Multiplies the final reward multiplier: 1.0 becomes 2.0 here and 5.0 with T2. If both
		/// handlers are invoked on one ref value, it ends at 10.0.
		/// </summary>
		private void RewardProicessing(ref float multiplier) {
			multiplier *= 2;
			new BoosterActivation (this, false);
		}
	}

	public class Economy_Reward_Processing_T2 : Booster {
		/// <summary>
		/// Unlike the other special-tier boosters here, no recipe is set.
		/// </summary>
		public Economy_Reward_Processing_T2 () : base (BoosterId.economy_reward_processing_T2, BoosterTarget.character, CardsTier.special) {
		}

		public override void BindToPlayer(RaceMember player) {
			base.BindToPlayer (player);
			player.onFinalRewardProcessing += RewardProicessing;
		}

		private void RewardProicessing(ref float multiplier) {
			multiplier *= 5;
			new BoosterActivation (this, false);
		}
	}
}

/*
 * Defines each concrete perk by fixing its id, tier and icon name, and most of them override
 * BindToPlayer to act on the racing player when ApplayRacePerks binds learned perks. Shifter perks
 * set a gear-box skill level. Shifting-bonus perks add optimal-zone parameters. Heat, nitro and
 * reward perks hook ref-parameter events or engine settings. Adrenaline and battle ardor attach
 * car modificators that take effect only while the player's third suspension wheel has a smaller
 * contact z than the opponent's. Reward perks scale experience or money by 1.25, 1.45 or 1.65 and
 * round the result.
 */
using DB.Progress.Rewards;
using UnityEngine;
using DB.Race;

namespace DB.Progress.Perks
{
    public class Shifter_T1 : Perk
    {
        public Shifter_T1() : base(PerkID.shifter_T1, PerkTier.tier_1, "shifter_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            // The tiers differ only in the level passed: 0.25, 0.35 and 0.45.
            player.physic.gearBox.SetSkillsLevel(0.25f);
        }
    }

    public class Shifter_T2 : Perk
    {
        /// <summary>
        /// Tiers 2 and 3 of several perk families reuse the tier-1 icon name.
        /// </summary>
        public Shifter_T2() : base(PerkID.shifter_T2, PerkTier.tier_2, "shifter_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            player.physic.gearBox.SetSkillsLevel(0.35f);
        }
    }

    public class Shifter_T3 : Perk
    {
        public Shifter_T3() : base(PerkID.shifter_T3, PerkTier.tier_3, "shifter_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            player.physic.gearBox.SetSkillsLevel(0.45f);
        }
    }

    public class ShiftingBonus_T1 : Perk
    {
        public ShiftingBonus_T1() : base(PerkID.gearSwitch_bonus_T1, PerkTier.tier_1, "shifting_bonus_t1") {}

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            // The three tiers pass the same first and third arguments and differ only in the
            // second: 0.02, 0.03 and 0.05.
            player.physic.gearBox.AddOptimalZoneParams(0, 0.02f, 0.1f);
        }
    }

    public class ShiftingBonus_T2 : Perk
    {
        public ShiftingBonus_T2() : base(PerkID.gearSwitch_bonus_T2, PerkTier.tier_2, "shifting_bonus_t1") {}

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            player.physic.gearBox.AddOptimalZoneParams(0, 0.03f, 0.1f);
        }
    }

    public class ShiftingBonus_T3 : Perk
    {
        public ShiftingBonus_T3() : base(PerkID.gearSwitch_bonus_T3, PerkTier.tier_3, "shifting_bonus_t1") {}

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            player.physic.gearBox.AddOptimalZoneParams(0, 0.05f, 0.1f);
        }
    }

    public class HeatMaster : Perk
    {
        public HeatMaster() : base(PerkID.heatMaster_T1, PerkTier.tier_1, "heat_master_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            // The handler takes the heating parameters by ref, so its changes go straight into the
            // caller's struct.
            player.onHeatingPreparing += this.HeatingPreparing;
        }

        private void HeatingPreparing(ref Cars.HeatingParams param)
        {
            // Example: baseWidth 10 and efficiency 0.5 become 12 and 0.55.
            param.baseWidth += 2;
            param.efficiency *= 1.1f;
        }
    }

    public class FunnyMan_T1 : Perk
    {
        public FunnyMan_T1() : base(PerkID.fannyMan_T1, PerkTier.tier_1, "fanny_man_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            // The nitro power multiplier is set to 1.15.
            player.physic.engine.SetNitroPowerMultipler(1.15f);
        }
    }

    public class Adrenalin_T1 : Perk
    {
        public Adrenalin_T1() : base(PerkID.adrenalin_T1, PerkTier.tier_1, "adrenaline_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);

            // The modificator is added only when a second race member exists, so a race without an
            // opponent gets no effect.
            if (race.members[1] != null)
            {
                player.car.physic.AddModificator(new NitroRestore(0.075f));
            }
        }
    }

    /// <summary>
    /// Restores nitro over time while the player's wheel contact z is below the opponent's.
    /// ApplayToCar must run before Update, because the wheels are captured there.
    /// </summary>
    public class NitroRestore: Physic.Car.Modificators.Modificator
    {
        protected float restore;

        private Physic.Car.Suspension playerWheel;
        private Physic.Car.Suspension opponentWheel;

        public NitroRestore(float restorePerSecond)
        {
            this.restore = restorePerSecond;
        }

        public override void ApplayToCar(Physic.Car.CarPhysic targetCar, Race.Race race)
        {
            base.ApplayToCar(targetCar, race);

            // Suspension index 2 is taken from both cars, so the comparison always uses the same
            // wheel on each.
            playerWheel = race.playerControllMember.physic.suspensionPhysic[2];
            opponentWheel = race.opponentMember.physic.suspensionPhysic[2];

        }

        public override void Update(float dTime)
        {
            base.Update(dTime);

            // Example: at dTime 0.02 with a rate of 0.075, each qualifying frame restores 0.0015
            // nitro.
            if (playerWheel.lastContactPoint.z < opponentWheel.lastContactPoint.z)
            {
                // The rate is the restorePerSecond passed in (0.075 for adrenaline).
                targetCar.engine.RestoreNitro(dTime * restore);
            }
        }
    }

    public class BattleArdor_T1 : Perk
    {
        public BattleArdor_T1() : base(PerkID.battle_ardor_T1, PerkTier.tier_1, "battle_ardor_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);

            if (race.members[1] != null)
            {
                player.car.physic.AddModificator(new BattleArdorModificator(1.02f));
            }
        }
    }

    /// <summary>
    /// Raises engine torque by a factor while the player's wheel contact z is below the opponent's,
    /// checked on every engine processing pass.
    /// </summary>
    public class BattleArdorModificator: Physic.Car.Modificators.Modificator
    {
        protected float powerBonus;

        private Physic.Car.Suspension playerWheel;
        private Physic.Car.Suspension opponentWheel;

        public BattleArdorModificator(float powerBonus)
        {
            this.powerBonus = powerBonus;
        }

        public override void ApplayToCar(Physic.Car.CarPhysic targetCar, Race.Race race)
        {
            base.ApplayToCar(targetCar, race);

            playerWheel = race.playerControllMember.physic.suspensionPhysic[2];
            opponentWheel = race.opponentMember.physic.suspensionPhysic[2];

            // The handler runs inside the engine's own processing, so the torque change applies to
            // that same pass.
            targetCar.engine.onProcessing += this.EngineProcessing;
        }

        private void EngineProcessing(Physic.Car.EngineDataStream engine)
        {
            if (playerWheel.lastContactPoint.z < opponentWheel.lastContactPoint.z)
            {
                // Example: a fullTorque of 300 becomes 306 with the 1.02 bonus.
                engine.fullTorque *= powerBonus;
            }
        }
    }


    public class ExpaBonus_T1 : Perk
    {
        public ExpaBonus_T1() : base(PerkID.expa_bonus_T1, PerkTier.tier_1, "expa_bonus_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            player.onRewardProcessing += this.RewardProcessing;
        }

        /// <summary>
        /// Adding 0.5 before the int cast rounds half up for non-negative rewards: expa 10 becomes
        /// 12.5 + 0.5 = 13.0, giving 13. When several expa tiers are learned, each subscribed
        /// handler scales the result of the previous one: 13 × 1.45 = 18.85, which rounds to 19.
        /// </summary>
        private void RewardProcessing(ref RewardItem reward) => reward.expa = (int)((reward.expa * 1.25f) + 0.5f);

    }

    public class ExpaBonus_T2 : Perk
    {
        public ExpaBonus_T2() : base(PerkID.expa_bonus_T2, PerkTier.tier_2, "expa_bonus_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            player.onRewardProcessing += this.RewardProcessing;
        }

        /// <summary>
        /// This uses the same half-up rounding with a 1.45 factor: expa 10 becomes 14.5 + 0.5,
        /// giving 15.
        /// </summary>
        private void RewardProcessing(ref RewardItem reward) => reward.expa = (int)((reward.expa * 1.45f) + 0.5f);
    }

    public class ExpaBonus_T3 : Perk
    {
        public ExpaBonus_T3() : base(PerkID.expa_bonus_T3, PerkTier.tier_3, "expa_bonus_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            player.onRewardProcessing += this.RewardProcessing;
        }

        /// <summary>
        /// The factor is 1.65, so expa 10 becomes 16.5 + 0.5, giving 17.
        /// </summary>
        private void RewardProcessing(ref RewardItem reward) => reward.expa = (int)((reward.expa * 1.65f) + 0.5f);
    }


    /// <summary>
    /// Fuel perks do not override BindToPlayer, so binding them at race start does nothing; they
    /// only register id, tier and icon.
    /// </summary>
    public class Fuel_Capacity_T1 : Perk { public Fuel_Capacity_T1() : base(PerkID.fuel_capacity_T1, PerkTier.tier_1, "fuel_capacity_t1") { } }
    public class Fuel_Capacity_T2 : Perk { public Fuel_Capacity_T2() : base(PerkID.fuel_capacity_T2, PerkTier.tier_2, "fuel_capacity_t1") { } }
    public class Fuel_Capacity_T3 : Perk { public Fuel_Capacity_T3() : base(PerkID.fuel_capacity_T3, PerkTier.tier_3, "fuel_capacity_t1") { } }


    /// <summary>
    /// Like the capacity perks, these have no race binding of their own.
    /// </summary>
    public class Fuel_Restore_T1 : Perk { public Fuel_Restore_T1() : base(PerkID.fuel_restore_T1, PerkTier.tier_1, "fuel_restore_t1") { } }
    public class Fuel_Restore_T2 : Perk { public Fuel_Restore_T2() : base(PerkID.fuel_restore_T2, PerkTier.tier_2, "fuel_restore_t1") { } }
    public class Fuel_Restore_T3 : Perk { public Fuel_Restore_T3() : base(PerkID.fuel_restore_T3, PerkTier.tier_3, "fuel_restore_t1") { } }


    public class MoneyBonus_T1 : Perk
    {
        public MoneyBonus_T1() : base(PerkID.money_bonus_T1, PerkTier.tier_1, "money_bonus_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            player.onRewardProcessing += this.RewardProcessing;
        }

        /// <summary>
        /// Rounding works as for experience: money 7 becomes 8.75 + 0.5 = 9.25, which truncates to
        /// 9.
        /// </summary>
        private void RewardProcessing(ref RewardItem reward) => reward.money = (int)((reward.money * 1.25f) + 0.5f);
    }

    public class MoneyBonus_T2 : Perk
    {
        public MoneyBonus_T2() : base(PerkID.money_bonus_T2, PerkTier.tier_2, "money_bonus_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            player.onRewardProcessing += this.RewardProcessing;
        }

        /// <summary>
        /// With a 1.45 factor, money 20 becomes 29 + 0.5, which truncates to 29.
        /// </summary>
        private void RewardProcessing(ref RewardItem reward) => reward.money = (int)((reward.money * 1.45f) + 0.5f);
    }

    public class MoneyBonus_T3 : Perk
    {
        public MoneyBonus_T3() : base(PerkID.money_bonus_T3, PerkTier.tier_3, "money_bonus_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player)
        {
            base.BindToPlayer(race, player);
            player.onRewardProcessing += this.RewardProcessing;
        }

        /// <summary>
        /// With a 1.65 factor, money 20 becomes 33 + 0.5, which truncates to 33.
        /// </summary>
        private void RewardProcessing(ref RewardItem reward) => reward.money = (int)((reward.money * 1.65f) + 0.5f);
    }

}

/*
 * Perk ids numbered from 0, grouped by perk, with the T1 to T3 tiers in a row; expa_bonus_T3 ends
 * the row at 21.
 */
using System;

namespace DB.Progress
{
    public enum PerkID
    {
        shifter_T1,
        shifter_T2,
        shifter_T3,

        heatMaster_T1,
        fannyMan_T1,


        gearSwitch_bonus_T1,
        gearSwitch_bonus_T2,
        gearSwitch_bonus_T3,

        battle_ardor_T1,
        adrenalin_T1,

        money_bonus_T1,
        money_bonus_T2,
        money_bonus_T3,

        fuel_capacity_T1,
        fuel_capacity_T2,
        fuel_capacity_T3,

        fuel_restore_T1,
        fuel_restore_T2,
        fuel_restore_T3,

        expa_bonus_T1,
        expa_bonus_T2,
        expa_bonus_T3,

        /// <summary>
        /// Set to 29, so 22 to 28 have no member; _count follows as 30, and an array sized by it
        /// has slots for those gaps.
        /// </summary>
        heating_efficience_T1 = 29,


        _count
    }
}

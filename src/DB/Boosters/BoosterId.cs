namespace DB.Boosters
{
    /// <summary>
    /// The boosters. The number is the booster's slot in Booster's table and in the saved counts
    /// (0 to Booster.maxIndex), so new ids go at the end, before end_value.
    /// </summary>
    public enum BoosterId
    {
        car_preheat_T1,
        car_preheat_T2,
        car_preheat_T3,
        car_sport_fuel_T1,
        car_sport_fuel_T2,
        car_sport_fuel_T3,
        car_nitro_capacity_T1,
        car_nitro_capacity_T2,
        car_nitro_capacity_T3,
        pers_shifting_T1,
        pers_shifting_T2,
        pers_shifting_T3,
        pers_reaction_T1,
        pers_reaction_T2,
        pers_reaction_T3,
        economy_card_T1,
        economy_card_T2,
        economy_card_T3,
        economy_sponsor,
        economy_reward_processing_T1,
        economy_reward_processing_T2,
        end_value
    }
}

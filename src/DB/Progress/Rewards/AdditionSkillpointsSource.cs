using System;

namespace DB.Progress.Rewards
{
    /// <summary>
    /// Values are explicit. 5 to 9 and 14 to 20 are unused.
    /// </summary>
    public enum AdditionSkillpointsSource
    {
        levelup = 0,
        region_1_ladder = 1,
        region_2_Boss =2,
        region_2_ladder =3,
        region_3_quest_303 =4,
        region_4_ladder = 10,
        region_4_boss = 11,
        region_4_quest_418 = 12,
        region_4_quest_434 = 13,


        /// <summary>
        /// The roulette sources take 21 to 23.
        /// </summary>
        // Untracked skill points from the roulette: they go to the plain pool.
        roulette = 20,
        rouletteSkillPointFirst= 21,
        rouletteSkillPointSecond = 22,        
        rouletteSkillPointThird = 23,

        
    }
}

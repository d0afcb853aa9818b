/*
 * Quest ids grouped by range: mainScript at 0, training quests from 1 to 17, and the 100s, 200s,
 * 300s and 400s for regions 1 to 4. Each region range starts at its round hundred with a scenario
 * or its first quest. The enum keeps fixed numbers, so a new quest needs an unused number in its
 * range.
 */
using System;

namespace DB.Progress.Quests
{
    public enum QuestID
    {
        mainScript = 0,

        training_GameBagin = 1,
        /// <summary>
        /// Alias: career_Begin and training_GameBagin are both 1, so a switch cannot have a case
        /// label for each.
        /// </summary>
        career_Begin = training_GameBagin,
        training_FirstRace = 2,
        training_FirstCar = 3,
        training_LevelUp = 4,
        training_GlobalScript = 5,
        training_LadderRace = 6,

        /// <summary>
        /// 7 has no member; the ids go from training_LadderRace at 6 to training_FirstQuest at 8.
        /// </summary>
        training_FirstQuest = 8,
        training_Tuning = 9,
        training_FirstBoss = 10,
        training_FirstFreeChest = 11,
        training_FirstBoss_2 = 12,
        training_FirstCrafting = 13,
        training_FirstEvent = 14,
        training_LastBoss = 15,
        training_FirstRandomChest = 16,
        training_Migration_12 = 17,

        /// <summary>
        /// Region 1 takes 100 to 107 and ends with region_1_FinishQuest.
        /// </summary>
        region_1_RandomWin_1 = 100,
        region_1_DragTime_1 = 101,
        region_1_CarStyling = 102,
        region_1_TireHeating_1 = 103,
        region_1_BestSwitching_1 = 104,
        region_1_BestStarting_1 = 105,
        region_1_WinExpert_1 = 106,
        region_1_FinishQuest = 107,

        /// <summary>
        /// Region 2 runs from region_2_Scenario at 200 to region_2_Patience at 215 with no gaps.
        /// </summary>
        region_2_Scenario = 200,
        region_2_WinAtRow = 201,
        region_2_OpenChest = 202,
        region_2_TireHeating = 203,
        region_2_ExpertShifting = 204,
        region_2_Collector = 205,
        region_2_Perfectionist = 206,
        region_2_Handicap = 207,
        region_2_Spender = 208,
        region_2_NeckAndNeck = 209,
        region_2_Supershifter = 210,
        region_2_Reaction = 211,
        region_2_HalfmileExpert = 212,
        region_2_ExpertBoosters = 213,
        region_2_PerfectRace =214,
        region_2_Patience =215,

        /// <summary>
        /// Region 3 runs from 300 to 322 with no gaps.
        /// </summary>
        region_3_Scenario = 300,
        region_3_ThroughHardship =301,
        region_3_quest_302 =302,

        region_3_quest_303 =303,
        region_3_quest_304 =304,
        region_3_quest_305 =305,
        region_3_quest_306 =306,
        region_3_quest_307 =307,
        region_3_quest_308 =308,
        region_3_quest_309 =309,

        region_3_quest_310 =310,
        region_3_quest_311 =311,
        region_3_quest_312 =312,
        region_3_quest_313 =313,
        region_3_quest_314 =314,
        region_3_quest_315 =315,
        region_3_quest_316 =316,
        region_3_quest_317 =317,
        region_3_quest_318 =318,
        region_3_quest_319 =319,

        region_3_quest_320 =320,
        region_3_quest_321 =321,
        region_3_quest_322 =322,

        /// <summary>
        /// Region 4 runs from region_4_Scenario at 400 to 440.
        /// </summary>
        region_4_Scenario =400,

        region_4_quest_401 =401,
        region_4_quest_402 =402,
        region_4_quest_403 =403,
        region_4_quest_404 =404,
        region_4_quest_405 =405,
        region_4_quest_406 =406,
        region_4_quest_407 =407,
        region_4_quest_408 =408,
        region_4_quest_409 =409,

        region_4_quest_410 =410,
        region_4_quest_411 =411,
        region_4_quest_412 =412,
        region_4_quest_413 =413,
        region_4_quest_414 =414,
        region_4_quest_415 =415,
        region_4_quest_416 =416,
        region_4_quest_417 =417,
        region_4_quest_418 =418,
        region_4_quest_419 =419,

        region_4_quest_420 =420,
        region_4_quest_421 =421,
        region_4_quest_422 =422,
        region_4_quest_423 =423,
        region_4_quest_424 =424,
        region_4_quest_425 =425,
        region_4_quest_426 =426,
        region_4_quest_427 =427,
        region_4_quest_428 =428,
        region_4_quest_429 =429,

        /// <summary>
        /// 430 has no member; the ids go from 429 to 431.
        /// </summary>
        region_4_quest_431 =431,
        region_4_quest_432 =432,
        region_4_quest_433 =433,

        region_4_quest_434 =434,
        region_4_quest_435 =435,
        region_4_quest_436 =436,
        region_4_quest_437 =437,
        region_4_quest_438 =438,
        region_4_quest_439 =439,
        region_4_quest_440 =440
    }
}

/*
 * Skill point reward: applying it grants points either to the plain pool or as an addition tied to
 * its source. AddToRouletteList offers each of the three one-time roulette sources only until Perk
 * reports it earned, so the pool shrinks as they are claimed.
 */
using System.Collections.Generic;
using DB.Roulette;
using LanteTra;

namespace DB.Progress.Rewards
{
	public class SkillPoints : ProgressReward
	{
		public readonly AdditionSkillpointsSource source;
		
		public SkillPoints(AdditionSkillpointsSource source, int count) : base(count, RewardType.skillPoint)
		{
			this.source = source;
		}

		public override void ApplayReward()
		{
			// Roulette and level-up grants go to the plain skill point pool. Any other source is recorded
			// through the addition path with that source, which lets IsAdditionSkillpointEarned
			// track it.
			if (source == AdditionSkillpointsSource.roulette || source == AdditionSkillpointsSource.levelup)
            {
				Perk.AddSkillPoint(count);
            }
            else
            {
                Perk.AddAdditionSkillPoint(count, source);
            }	
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("card.skillpoint");
			}
		}

		/// <summary>
		/// Each source is checked on its own, so a later one can still be offered after an earlier
		/// one is earned. The first source carries weights 1400 and 700, and the second and third
		/// carry 700 and 100. Once all three are earned, nothing is added.
		/// </summary>
		public static void AddToRouletteList(List<RandomStruct> resultList)
		{
            int weightBase = 700;

            if (!Perk.IsAdditionSkillpointEarned(AdditionSkillpointsSource.rouletteSkillPointFirst))
            {
                resultList.Add(new RandomStruct(new SkillPoints(AdditionSkillpointsSource.rouletteSkillPointFirst, 1),
                                                weightBase * 2,
                                                weightBase));
            }

            if (!Perk.IsAdditionSkillpointEarned(AdditionSkillpointsSource.rouletteSkillPointSecond))
            {
                resultList.Add(new RandomStruct(new SkillPoints(AdditionSkillpointsSource.rouletteSkillPointSecond, 1),
                                            weightBase,
                                            100));
            }
            if (!Perk.IsAdditionSkillpointEarned(AdditionSkillpointsSource.rouletteSkillPointThird))
            {
                resultList.Add(new RandomStruct(new SkillPoints(AdditionSkillpointsSource.rouletteSkillPointThird, 1),
                											weightBase,
                											100));
            }
		}
	}
}

using System.Collections.Generic;
using LanteTra.Common;

namespace DB.Progress
{
    /// <summary>
    /// Serialised reward description: a type, a type-specific param and a count. Missing keys are
    /// read through GetInt.
    /// </summary>
    public struct RewardInitData
    {
        public RewardType type;
        public int param;
        public int count;

        public static RewardInitData ParseJSON(Dictionary<string, object> root)
        {
            return new RewardInitData() {
                count = root.GetInt("count"),
                param = root.GetInt("param"),
                type = (RewardType)root.GetInt("type"),
            };
        }
    }

    /// <summary>
    /// Base class for all rewards. count and type are fixed at construction.
    /// </summary>
    public abstract class ProgressReward
    {
        public readonly int count;
        public readonly RewardType type;

        public ProgressReward(int count, RewardType type)
        {
            this.count = count;
            this.type = type;
        }

        /// <summary>
        /// Does nothing by default, which UnknownReward relies on.
        /// </summary>
        public virtual void ApplayReward() { }

        public abstract string hintText { get; }

        public static ProgressReward Create(RewardInitData reward)
        {
            return Create(reward.type, reward.count, reward.param);
        }
        
        /// <summary>
        /// Builds a reward from its type. The meaning of param depends on the type: a resource id,
        /// booster id, collection id, skill point source, chest type, chest tier or shop action id.
        /// </summary>
        public static ProgressReward Create(RewardType type, int count, int param)
        {
            switch (type)
            {
                case RewardType.silver:
                    return new Progress.Rewards.Money(count);
                case RewardType.gold:
                    return new Progress.Rewards.Gold(count);
                case RewardType.fuel:
                    return new Progress.Rewards.Fuel(count);
                case RewardType.resource:
                    return new Progress.Rewards.Resources((ResourceID)param, count);
                case RewardType.booster:
                    return new Progress.Rewards.Boosters((DB.Boosters.BoosterId)param, count);
                case RewardType.collection:
                    return new Progress.Rewards.CollectionItemCardReward((Collections.CollectionItemID)param, count);
                case RewardType.skillPoint:
                    return new Progress.Rewards.SkillPoints((Progress.Rewards.AdditionSkillpointsSource)param, count);
                case RewardType.chest:
                    return new Progress.Rewards.Chest((Chest.ChestType)param, count);
                case RewardType.chips:
                    return new Progress.Rewards.ChipsReward(count);
                case RewardType.randomChest:
                    return new Progress.Rewards.ChestRandomReward(count, param);
                case RewardType.expa:
                    return new Progress.Rewards.ExpaReward(count);
                // Special offers ignore count.
                case RewardType.specialOffer:
                    return new Progress.Rewards.SpecialOfferReward((DB.PremiumShop.Actions.ShopActionID)param);
                // An unrecognised type becomes an UnknownReward with a count of zero.
                default:
                    return new Progress.Rewards.UnknownReward(0);
            }
        }
    }
}

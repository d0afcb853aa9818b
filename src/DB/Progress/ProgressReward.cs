/*
 * Defines the common base for rewards granted from progress and roulette lists, and builds the
 * concrete reward from a type, a count and a type-specific parameter. RewardInitData is read from
 * a JSON dictionary and passed to Create, which picks the subclass. The caller then uses hintText
 * and SetTexture to show the reward and ApplayReward to grant it. SetTexture takes the icon from a
 * shared atlas or, through SmallIconName, from a bundle that loads asynchronously.
 */
using System.Collections.Generic;
using LanteTra.Common;

namespace DB.Progress
{
    /// <summary>
    /// Raw reward description as read from data. The meaning of param depends on the type and is
    /// decoded only in Create.
    /// </summary>
    public struct RewardInitData
    {
        public RewardType type;
        public int param;
        public int count;

        /// <summary>
        /// The int stored under "type" is cast straight to RewardType, so a number with no matching
        /// case in Create yields an UnknownReward.
        /// </summary>
        public static RewardInitData ParseJSON(Dictionary<string, object> root)
        {
            return new RewardInitData() {
                count = root.GetInt("count"),
                param = root.GetInt("param"),
                type = (RewardType)root.GetInt("type"),
            };
        }
    }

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
        /// Does nothing by default, so a subclass that does not override it, such as UnknownReward,
        /// grants nothing when applied.
        /// </summary>
        public virtual void ApplayReward() { }

        public abstract string hintText { get; }

        /// <summary>
        /// Shows the reward in a slot: the label gets "x" and the count (the hint alone for a
        /// single item), the icon the reward's picture: a shared atlas sprite for silver, gold and
        /// fuel, else its small icon from the "icon_small" bundle (loaded asynchronously; a missing
        /// picture leaves the icon as it is).
        /// </summary>
        public virtual void SetTexture(LanteTra.UI.TexturedRect icon, LanteTra.UI.Label desc)
        {
            if (desc != null)
                desc.SetText(count > 1 ? "x" + count : hintText);
            if (icon == null)
                return;
            // These three types return right after setting the atlas sprite, so they never reach
            // the bundle lookup below.
            switch (type)
            {
                case RewardType.silver: icon.SetSprite(LanteTra.UI.Atlas.Get("shared")["icon.silver.70"], LanteTra.UI.SpriteSetMode.textureOnly); return;
                case RewardType.gold: icon.SetSprite(LanteTra.UI.Atlas.Get("shared")["icon.gold.70"], LanteTra.UI.SpriteSetMode.textureOnly); return;
                case RewardType.fuel: icon.SetSprite(LanteTra.UI.Atlas.Get("shared")["icon.fuel.large"], LanteTra.UI.SpriteSetMode.textureOnly); return;
            }
            string textureName = SmallIconName();
            // A null name means the reward has no small icon, and the icon is left unchanged.
            if (textureName == null)
                return;
            // The callback captures icon and textureName and runs when the bundle is ready, so the
            // icon may change after SetTexture has returned.
            LanteTra.BundleManager.GetBundle("icon_small", (bundle) =>
            {
                var texture = bundle.GetObjectOrNull<UnityEngine.Texture2D>(textureName);
                if (texture != null)
                    icon.SetTexture(texture).Show();
            });
        }

        /// <summary>
        /// Name of the reward's picture in the "icon_small" bundle, as the reward tiles name them.
        /// </summary>
        string SmallIconName()
        {
            // Subclass checks come before the type switch. For example, a Resources reward for
            // resource id 4 gives "res_4".
            if (this is Rewards.Resources) return "res_" + (int)((Rewards.Resources)this).resource;
            if (this is Rewards.Boosters) return "booster_" + (int)((Rewards.Boosters)this).boosterID;
            if (this is Rewards.Chest)
            {
                // Any chest type other than medium and huge, small included, uses the small chest
                // picture.
                switch (((Rewards.Chest)this).typeChest)
                {
                    case DB.Chest.ChestType.medium: return "chest_medium";
                    case DB.Chest.ChestType.huge: return "chest_big";
                    default: return "chest_small";
                }
            }
            // Of the remaining types, only chips and skill points have a picture here; every other
            // type gets null.
            switch (type)
            {
                case RewardType.chips: return "fishka";
                case RewardType.skillPoint: return "skill_point";
            }
            return null;
        }

        public static ProgressReward Create(RewardInitData reward)
        {
            return Create(reward.type, reward.count, reward.param);
        }
        
        /// <summary>
        /// Depending on type, param is read as a resource id, booster id, collection item id, skill
        /// point source, chest type, chest tier or shop action id. It is ignored for silver, gold,
        /// fuel, chips and experience. count is passed to every subclass except the special offer,
        /// which is always built with count 0.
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
                case RewardType.specialOffer:
                    return new Progress.Rewards.SpecialOfferReward((DB.PremiumShop.Actions.ShopActionID)param);
                // Any type without a case here becomes an UnknownReward with count 0.
                default:
                    return new Progress.Rewards.UnknownReward(0);
            }
        }
    }
}

/*
 * Shows a skill points reward as a small card with one fixed icon from the icon_small bundle.
 */
using Atlas = LanteTra.UI.Atlas;

namespace DB.Cards
{
    public class SkillPoint : GUI.SmallCard
    {
        public SkillPoint(Progress.Rewards.SkillPoints reward) : base(reward)
        {
            SetIcon("icon_small", "skill_point");
        }
    }
}

/*
 * Reward cell for skill points: the fixed skill_point icon from the icon_small bundle, an
 * "x"+count caption and the card.skillpoint hint.
 */
using System;
using System.Text;
using UnityEngine;
using LanteTra;
using LanteTra.Tools;
using LanteTra.UI;

namespace DB.Progress.Rewards
{
    public class SkillPointsIcon : AbstractQuestRewardIcon
    {
        public SkillPointsIcon(ProgressReward reward):base(reward)
        {
            this.SetIcon("icon_small", "skill_point");
            this.SetText("x" + ((SkillPoints)reward).count);
        }

        public override string hintText
        { get { return Localization.GetString("card.skillpoint"); } }
    }
}

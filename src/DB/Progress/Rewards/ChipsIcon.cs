/*
 * Reward cell for chips: a fixed fishka icon from the icon_small bundle, an "x"+count caption and
 * the chips.name hint.
 */
using System;
using System.Text;
using UnityEngine;
using LanteTra;
using LanteTra.Tools;
using LanteTra.UI;

namespace DB.Progress.Rewards
{
    public class ChipsIcon : AbstractQuestRewardIcon
    {
        const float scaleKoef = 1.15f;
        public ChipsIcon(ChipsReward reward) : base(reward)
        {
            this.SetIcon("icon_small", "fishka");
            this.SetText("x" + reward.count);
        }

        public override string hintText
        { get { return Localization.GetString("chips.name"); } }
    }
}

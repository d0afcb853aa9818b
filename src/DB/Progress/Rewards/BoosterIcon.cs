/*
 * Reward cell for boosters: it loads an icon from the icon_small bundle chosen by booster ID and
 * shows an "x"+count caption. Booster ID 3, for instance, loads booster_3 and the hint
 * booster.name.3.
 */
using System;
using System.Text;
using UnityEngine;
using LanteTra;
using LanteTra.Tools;
using LanteTra.UI;
using DB.Cars;

namespace DB.Progress.Rewards
{
    public class BoosterIcon : AbstractQuestRewardIcon
    {
        public BoosterIcon(ProgressReward reward):base(reward)
        {
            this.SetIcon("icon_small", "booster_" + (int)((Boosters)reward).boosterID);
            this.SetText("x" + ((Boosters)reward).count);
        }

        public override string hintText
        { get { return Localization.GetString("booster.name."+(int)((Boosters)reward).boosterID); } }
    }
}

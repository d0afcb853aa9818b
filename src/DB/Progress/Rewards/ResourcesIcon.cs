/*
 * Reward cell for resources: it loads the icon from the icon_small bundle by the resource's
 * numeric value. Resource 2, for instance, gives texture res_2 and hint key resource.name.2, with
 * an "x"+count caption.
 */
using System;
using System.Text;
using UnityEngine;
using LanteTra;
using LanteTra.Tools;
using LanteTra.UI;
using DB.Cars;
// using DB.Offers; (no such namespace in this version)

namespace DB.Progress.Rewards
{
    public class ResourcesIcon : AbstractQuestRewardIcon
    {
        public ResourcesIcon(ProgressReward reward):base(reward)
        {
            this.SetIcon("icon_small", "res_" + (int)((Resources)reward).resource);
            this.SetText("x" + ((Resources)reward).count);
        }
        public override string hintText
        { get { return Localization.GetString("resource.name." + (int)((Resources)reward).resource); } }
    }
}

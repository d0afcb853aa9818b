/*
 * Reward cell for a chest that shows a size-specific icon from the icon_small bundle, with the
 * localized chest name as both caption and hint.
 */
using System;
using System.Text;
using UnityEngine;
using LanteTra;
using LanteTra.Tools;
using LanteTra.UI;
using DB.Chest;

namespace DB.Progress.Rewards
{
    public class ChestIcon : AbstractQuestRewardIcon
    {
        public ChestIcon(Chest reward):base(reward)
        {
            // small, medium and huge map to caption keys 1, 2 and 3; any other type sets neither,
            // leaving icon and caption hidden. The hint key uses the enum's numeric value instead.
            switch (reward.typeChest)
            {
                case ChestType.small:
                    SetIcon("icon_small", "chest_small");
                    SetText(Localization.GetString("storage.chests.name.1"));
                    break;
                case ChestType.medium:
                    SetIcon("icon_small", "chest_medium");
                    SetText(Localization.GetString("storage.chests.name.2"));
                    break;
                case ChestType.huge:
                    SetIcon("icon_small", "chest_big");
                    SetText(Localization.GetString("storage.chests.name.3"));
                    break;
            }
        }

        public override string hintText
        { get { return Localization.GetString("storage.chests.name." + (int)((Chest)reward).typeChest); } }
    }
}

/*
 * Shows a fuel reward as a small card with a shared atlas sprite, set at once through the atlas
 * overload of SetIcon.
 */
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using Atlas = LanteTra.UI.Atlas;

namespace DB.Cards
{
    public class FuelCard : GUI.SmallCard
    {
        public FuelCard(Progress.Rewards.Fuel reward) : base(reward)
        {
            SetIcon(Atlas.Get("shared")["icon.fuel.large"], SpriteSetMode.textureAndSize);
        }
    }
}

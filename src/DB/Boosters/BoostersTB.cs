/*
 * Builds a storage tab listing every owned booster, car ones first and then character ones, as
 * small tiles on a five-column grid inside a vertical scrolling zone. The constructor locks the
 * boosters atlas the tiles draw from, and Remove unlocks it after the base menu is torn down, so
 * the two calls pair up over the tab's life.
 */
using System.Collections.Generic;
using DB.GUI;
using LanteTra;
using LanteTra.UI;

namespace DB.Boosters
{
    /// <summary>
    /// Storage tab of the boosters the player owns: car boosters first, then character boosters,
    /// one small booster tile each in a scrollable grid five columns wide (screen-height units).
    /// </summary>
    public class BoostersTB : Menu
    {
        readonly List<BoosterSmall> slots = new List<BoosterSmall>(25);

        public BoostersTB(Environment environment) : base(environment)
        {
            Atlas.LockTemporary("texture/gui/atlas/boosters/", "boosters");

            ScrollingZoneVertical scZone = new ScrollingZoneVertical().Style("width:100%;height:100%;").AppendTo(container) as ScrollingZoneVertical;

            const float firstTop = 0.12f;
            const float firstLeft = 0.10f;
            const float step = 0.26f;
            const int slotsInline = 5;

            var boosters = new List<Booster>(Booster.GetFiltred(BoosterTarget.car, false));
            boosters.AddRange(Booster.GetFiltred(BoosterTarget.character, false));

            int c = 0;
            foreach (Booster booster in boosters)
            {
                BoosterSmall slot = new BoosterSmall(booster, null).SetCount(booster.count).AppendTo(scZone) as BoosterSmall;
                // Row is c / 5 and column is c % 5, so the seventh tile (c = 6) sits at top 0.12 +
                // 0.26 = 0.38 and left 0.10 + 0.26 = 0.36 screen heights.
                slot.top = new ScreenHeight(firstTop + step * (c / slotsInline));
                slot.left = new ScreenHeight(firstLeft + step * (c % slotsInline));
                slots.Add(slot);
                c++;
            }

            // Adds one row past the last index row: with 5 tiles, 5 / 5 + 1 = 2 rows gives 0.12 +
            // 0.52 = 0.64 screen heights, and an empty list still gets one row (0.38).
            scZone.scrollingZoneSize = (firstTop + step * (c / slotsInline + 1)) * LanteTra.UI.GUI.screenHeight;
        }

        public override void Remove()
        {
            base.Remove();
            Atlas.UnlockTemporary("boosters");
        }
    }
}

/*
 * Counts chests the player opens from storage, adding one to the Incremental count for each
 * Manager.onChest_Opened event whose source is OpenChestSource.storage. BindEvents adds the
 * handler and UnbindEvents removes it.
 */
using LanteTra;
using System;
using DB.Events;
using LanteTra.Common;
using DB.Chest;

namespace DB.Progress.Quests.Steps.Economic
{
    public class OpenChest : Incremental
    {
        public OpenChest(Quest quest, int needCount,int skipPrice) : base(quest, needCount,skipPrice)
        {
            className = "OpenChest";
            name = Localization.GetFormatetString("quest.step.name.openChest", needCount);
        }
        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onChest_Opened += ChestOpened;
        }
        void ChestOpened(Chests_Opened evnt)
        {
            // Chests opened from any other source leave the count unchanged.
            if (evnt.source == OpenChestSource.storage)
            {
                IncrementCount(1);
            }
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onChest_Opened -= ChestOpened;
        }

    }
}

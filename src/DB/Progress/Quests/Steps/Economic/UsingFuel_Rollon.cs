/*
 * Counts fuel spent only in rollon drag races. Fuel-spend events add their delta to the
 * Incremental count when the spending activity's race definition has type RaceType.rollon_drag.
 * Binding to Manager.onFuelDecrement follows the same BindEvents/UnbindEvents pairing as
 * UsingFuel.
 */
using System;
using DB.Activty;
using DB.Events;
using LanteTra;
using LanteTra.Common;
using DB.UI;
// using DB.Quests; (no such namespace in this version: a DB.Quests namespace would hide DB.Progress.Quests for `Quests.X`)
using UnityEngine;

namespace DB.Progress.Quests.Steps.Economic
{
    public class UsingFuel_Rollon : Incremental
    {
        public UsingFuel_Rollon(Quest quest, int needCount,int skipPrice) : base(quest, needCount,skipPrice)
        {
            className = "UsingFuel_Rollon";
            name = Localization.GetFormatetString("quest.step.name.spendFuelRollon", needCount);
        }
        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onFuelDecrement += FuelDecrement;
        }
        void FuelDecrement(Resource_FuelSpend evnt)
        {
            // Fuel spent in any other race type leaves the count unchanged.
            if (evnt.activity.raceDefinition.type == RaceType.rollon_drag)
            {
                IncrementCount(evnt.delta);
            }
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onFuelDecrement -= FuelDecrement;
        }
    }
}

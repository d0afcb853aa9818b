/*
 * Walks the player through opening a first free chest as a hidden training quest. Init subscribes
 * to environment changes and chest opening. Each time the garage scene becomes ready, a hint
 * window with an arrow appears and the garage menu buttons are disabled. When a chest opens, its
 * rewards are swapped for a fixed set and the hint is removed. After the opening animation
 * completes, a dialog is shown; once the dialog's events fire, the garage buttons come back, the
 * map view is pushed, the quest completes and the next training quest is added.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using LanteTra;
using LanteTra.Tweener;
using static LanteTra.Timer;

using DB.Dialogs;
using DB.GUI;
using DB.GUI.Tutorial;

using DB.Progress.Rewards;

using DB.Progress.Accidents;

namespace DB.Progress.Quests.Training
{
    public class FirstFreeChest : HiddenQuest
    {
        private InfoWindow infoWindow;

        public FirstFreeChest() :base(QuestID.training_FirstFreeChest){ }

        public override void Init()
        {
            base.Init();

            Events.Manager.onEnvironmentStateChanged += EnvironmentStateChanged;
            Events.Manager.onChest_OpeningProcessing += ChestOpening;
        }

        private void ChestOpening(Events.Chests_OpeningPreprocessing evnt)
        {
            // Clearing first drops whatever rewards the chest had, so only the fixed set below is
            // granted.
            evnt.rewards.Clear();
            evnt.rewards.Add(new Money(3500));
            evnt.rewards.Add(new Gold(25));
            evnt.rewards.Add(new Rewards.Resources(ResourceID.metall, 3));
            evnt.rewards.Add(new Rewards.Resources(ResourceID.clamp, 1));
            evnt.rewards.Add(new Rewards.Boosters(DB.Boosters.BoosterId.economy_card_T2, 1));
            evnt.rewards.Add(new Rewards.Boosters(DB.Boosters.BoosterId.car_sport_fuel_T3, 1));
            evnt.rewards.Add(new Rewards.Boosters(DB.Boosters.BoosterId.pers_shifting_T2, 1));

            // ChestOpened is deferred until before the next update instead of running inside the
            // completion callback.
            GUI.Chests.ChestOpening.current.onComplited += () => LanteTra.Application.ExecuteBeforeUpdate(ChestOpened);
            infoWindow.Remove();
            infoWindow = null;
        }

        private void ChestOpened()
        {
            // Declared before assignment so the lambda can reference the dialog it belongs to.
            DialogWindow dialog = null;
            float time = Time.realtimeSinceStartup;
            dialog = new DialogWindow("training/training.firstFreeChest.opened", () =>
            {
                // Keeps the dialog from starting sooner than 0.8 s after ChestOpened ran. For
                // example, a callback after 0.3 s gives 0.5 s, and the timer waits that long.
                float offsetTime = 0.8f - (Time.realtimeSinceStartup - time);
                dialog.BindEvents(_ =>
                {
                    GUI.Garage.GarageMainMenu.current.EnableAvailableButton();

                    LanteTra.Environment.PushEnvironment(new Environments.MapViewNew());
                    Complite();
                });

                if (offsetTime <= 0)
                    dialog.Start();
                else
                    new Timer(offsetTime, dialog.Start, "FirstFreeChest.ChestOpened");
            });
        }

        private void EnvironmentStateChanged(Events.Environment_StateChanged evnt)
        {
            if (evnt.environment is Environments.Garage && evnt.state == LanteTra.Environment_State.sceneReady)
            {
                // The garage can reach sceneReady more than once, so any earlier hint is removed
                // before a new one is made.
                if (infoWindow != null)
                {
                    infoWindow.Remove();
                    infoWindow = null;
                }

                infoWindow = new InfoWindow();
                infoWindow.Style("top:0.39sh;right:0.3sh;");
                infoWindow.SetText(Localization.GetString("training.freechest.open"), 0.7f);
                infoWindow.SetArrow(ArrowSide.right, ArrowPosition.middle).StartArrawAnimation();

                // All seven flags are false, so the garage menu stays disabled until
                // EnableAvailableButton is called in ChestOpened.
                GUI.Garage.GarageMainMenu.current.EnableButtons(false, false, false, false, false, false, false);
            }
        }

        public override void Complite()
        {
            base.Complite();

            // Queued after base completion, chaining the training to the next quest.
            Quest.AddQuest(QuestID.training_FirstBoss_2);
        }

        protected override void Remove()
        {
            // Unsubscribes the same two handlers Init added, so neither fires after removal.
            Events.Manager.onEnvironmentStateChanged -= EnvironmentStateChanged;
            Events.Manager.onChest_OpeningProcessing -= ChestOpening;
            base.Remove();
        }

        protected override void ToJSON(StringBuilder stream)
        {
            // Adds no state of its own to the serialized form.
            base.ToJSON(stream);
        }
    }
}

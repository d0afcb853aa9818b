/*
 * Guides the player from the first chest won in a random race to the garage chest storage, and
 * completes once any chest slot starts opening. Init hooks race preparation, garage toolkit
 * changes and chest slot changes. When a random activity offers a chest reward, the player's card
 * screen is hooked so the chest card is forced and the next button stays blocked until a dialog
 * closes. Opening the chest card sets chestInited, which is persisted as "init" and gates the
 * garage hints: attention calls on the main menu and storage, and an info window on the first full
 * chest slot in the chests toolkit.
 */
using System.Collections.Generic;
using LanteTra;
using LanteTra.Common;
using DB.Activty;
using DB.Events;
using DB.GUI;
using DB.GUI.Race.RaceEnded;
using DB.GUI.Garage;
using System.Text;
using DB.Race;
using DB.Chest;
using DB.GUI.Garage.Storage.Chests;
using DB.GUI.Garage.Storage;
using DB.GUI.Popup;
using DB.GUI.Tutorial;
using DB.Progress.Rewards;
using DB.Environments;

namespace DB.Progress.Quests.Training
{
    public class FirstRandomChest : HiddenQuest 
    {
        /// <summary>
        /// Set once the chest card has been opened; it stops further card-screen hooking in
        /// PlayerPrepare and enables the garage hints in ToolkitChanged.
        /// </summary>
        private bool chestInited;

        public FirstRandomChest():
        base(QuestID.training_FirstRandomChest)
        {}

        public override void Init()
        {
            base.Init();
            // These are static events, so every subscription here has a matching removal in
            // Remove; Init and Remove must stay paired or handlers outlive the quest.
            Manager.onRacePlayerPrepare += PlayerPrepare;
            Manager.onGarageToolkitChanged += ToolkitChanged;
            ChestSlot.onSlotChanged += ChestSlotStateChanged;
        }

        private void PlayerPrepare(Race_PlayerPrepare evnt)
        {
            // Once the chest card has been seen, later races need no hooking.
            if(chestInited)return;

            // Only random activities are checked for the chest reward; any other activity yields
            // null from the cast and is ignored.
            Activity_Random actv = evnt.race.activity as Activity_Random;
            if(actv == null)return;

            bool contained = false;
            foreach(ProgressReward r in actv.rewards)
            {
                if(r is ChestRandomReward)
                {
                    contained = true;
                }
            }
            

            if(contained)
            {
                // Hooks the card screen of this race's player, so CardsPreopen runs before its
                // cards are shown.
                evnt.player.onRandomCardPreopen += CardsPreopen;
            }
        }

        /// <summary>
        /// Kept so the dialog close handler built in CardOpen can unlock and remove the same screen
        /// later.
        /// </summary>
        private RandomCardScreen cardWindow;

        private void CardsPreopen(RandomCardScreen cardWindow)
        {
            this.cardWindow = cardWindow;

            foreach (DB.GUI.BigCard card in cardWindow.cardsGUI)
            {
                if(card.reward is ChestRandomReward)
                {
                    // Forcing the chest card and blocking the next button keeps the player on this
                    // screen until the dialog close handler calls UnlockNextButton; the break
                    // means only the first chest card is forced.
                    cardWindow.forcedCard = card;
                    cardWindow.BlockNextButton();
                    break;
                }
            }

            // CardOpen unsubscribes itself, so it reacts only to the first card opened.
            cardWindow.onCardOpened += CardOpen;
        }

        private void CardOpen(BigCard card)
        {
            if(card.reward is ChestRandomReward)
            {
                // Only a chest card sets chestInited; the dialog below is still built for
                // whichever card opened first.
                chestInited = true;
            }

            DialogWindow dialog_init = null;
            // dialog_init is declared before assignment so this ready callback can refer to its
            // own window: it binds the close handler, then starts the dialog after a 1.2 s Timer.
            dialog_init = new DialogWindow("training/firstRandomChest.Init", delegate() { 
                dialog_init.BindEvents((int code) =>
                {
                    UnityEngine.Debug.Log("окно закрыто с кодом " + code);
                    cardWindow.UnlockNextButton();

                    // Exit code 1 removes the card screen and arms a one-shot transition handler;
                    // any other code only unlocks the next button.
                    if (code == 1)
                    {
                        UnityEngine.Debug.Log("Надо пиздовать в гараж");
                        cardWindow.Remove();

                        Manager.onEnvironmentTransition += EnvironmentTransition;
                    }
                });

                    new Timer(1.2f, delegate () { 
                dialog_init.Start(); 
                 }, "FirstRandomChest.CardOpen");
            });

            cardWindow.onCardOpened -= CardOpen;
        }

        private void EnvironmentTransition(Environment_Transition evnt)
        {
            if(evnt.from is DB.Environments.Race)
            {
                // A transition leaving a race environment gets its target replaced with null;
                // other transitions pass unchanged, and the handler removes itself after the first
                // transition either way.
                evnt.ReplaceTagretEnvironment(null);
            }

            Manager.onEnvironmentTransition -= EnvironmentTransition;
        }

        private void ToolkitChanged(Garage_ToolkitChanged evnt)
        {
            // Hints appear only after the chest card was opened, including after a reload, since
            // chestInited is persisted.
            if(chestInited)
            {
                if(evnt.toolkit is GarageMainMenu)
                {
                    GarageMainMenu asAttended = evnt.toolkit as GarageMainMenu;
                    asAttended.ForseSing(false, false, true);
                }
                else if(evnt.toolkit is StorageTB)
                {
                    StorageTB asAttended = evnt.toolkit as StorageTB;
                    asAttended.ShowAttention(true, false, false);
                }
                else if(evnt.toolkit is ChestsTB)
                {
                    ChestopenTraining( evnt.toolkit as ChestsTB);
                }
            }
        }



        /// <summary>
        /// Remembered so Remove can unsubscribe from the same toolkit and SlotSelected can compare
        /// against the targeted slot and retarget its info window.
        /// </summary>
        private ChestsTB toolkit;
        private InfoWindow chestSlotInfo;
        private ChestContainer targetSlot;

        private void ChestopenTraining(ChestsTB toolkit)
        {
            this.toolkit = toolkit;

            foreach(ChestContainer slot in toolkit.slots)
            {
                // The first slot holding a chest in the full state becomes the target; if none
                // qualifies, no handler or hint is added.
                if(slot.chestData.chest != null && slot.chestData.state == ChestSlotState.full)
                {
                    toolkit.onSlotSelected += SlotSelected;
                    BindChestSlot(slot);
                    // Selection is cleared after binding, so the player must select the slot
                    // themselves, which drives SlotSelected.
                    toolkit.ClearSelection();
                    break;
                }
            }
        }

        private void BindChestSlot(ChestContainer slot)
        {
            targetSlot = slot;
            // The hint sits under the slot at bottom -0.15sh with an upward arrow.
            chestSlotInfo = new InfoWindow().SetText(Localization.GetString("training.firstRndChest.selectSlot"), 0.7f).SetArrow(ArrowSide.top, ArrowPosition.middle).StartArrawAnimation().Style("bottom:-0.15sh;center:0px;").SetOuter(slot.root).AppendTo(slot) as InfoWindow;
        }

        private void SlotSelected(ChestContainer slot)
        {
            // Late selection events after the quest was removed are ignored.
            if(removed)return;

            // Selecting the target slot switches the hint to the open-chest text with a right
            // arrow and animates it to bottom -0.38; any other slot restores the select-slot text,
            // top arrow and -0.15 position.
            if(targetSlot == slot)
            {
                chestSlotInfo.SetText(Localization.GetString("training.firstRndChest.openChest"), 0.7f).SetArrow(ArrowSide.right, ArrowPosition.middle);

                chestSlotInfo.Animate(0.3f, new LanteTra.UI.Animations.Bottom(-0.38f));
            }
            else
            {
                chestSlotInfo.SetText(Localization.GetString("training.firstRndChest.selectSlot"), 0.7f).SetArrow(ArrowSide.top, ArrowPosition.middle);

                chestSlotInfo.Animate(0.3f, new LanteTra.UI.Animations.Bottom(-0.15f));
            }
        }

        private void ChestSlotStateChanged(ChestSlot slot)
        {
            // Any chest slot entering the openning state completes the quest, not only targetSlot.
            if(slot.state == ChestSlotState.openning)
            {
                Complite();    

                NotificatorBase.CheckOverlay(delegate() { new FastChestOpening(slot); });

                // chestSlotInfo stays null if the chests toolkit was never reached, hence the
                // check.
                if(chestSlotInfo != null && !chestSlotInfo.removed)chestSlotInfo.Remove();
            }
        }

        public override void ParceJSON(Dictionary<string, object> json) 
        {
            base.ParceJSON(json);

            // Any nonzero value reads as true, matching the 1 or 0 written by ToJSON.
            chestInited = json.GetInt("init") != 0;
        }

        protected override void ToJSON(StringBuilder stream) 
        {
            base.ToJSON(stream);
            
            // Appended with a leading comma after the base fields, so base.ToJSON must run first.
            stream.Append(",\"init\":").Append(chestInited ? 1 : 0);
        }

        protected override void Remove()
        {
            base.Remove();
            Manager.onRacePlayerPrepare -= PlayerPrepare;
            Manager.onGarageToolkitChanged -= ToolkitChanged;
            ChestSlot.onSlotChanged -= ChestSlotStateChanged;
            // The selection handler is only detached while the toolkit still exists.
            if(toolkit != null && !toolkit.removed)toolkit.onSlotSelected -= SlotSelected;
        }
    }
}

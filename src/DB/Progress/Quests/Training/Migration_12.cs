/*
 * Hidden training quest that waits for a FirstCarSelect environment to become active, blocks that
 * environment's standard action, and hooks its resource-loaded event. Once resources load, the
 * quest shows a localized message box after the overlay check. Closing the box starts the
 * environment's dialog. Init subscribes to the manager's environment state event and Remove
 * unsubscribes from it.
 */
using System;
using System.Collections.Generic;
using DB.Events;
using DB.Environments;
using DB.Progress.Quests;
// using DB.Progress.Quests.Actions; (no such namespace in this version)
using DB.Progress.Quests.Triggers;
using DB.GUI.Popup;
using LanteTra;

namespace DB.Progress.Quests.Training
{
    public class Migration_12 : HiddenQuest
    {
        /// <summary>
        /// Holds the most recent FirstCarSelect seen in a state change; the popup's close action
        /// uses it to start the dialog.
        /// </summary>
        private FirstCarSelect environment;
        
        public Migration_12() : base(QuestID.training_Migration_12)
        {
        }

        public override void Init()
        {
            base.Init();

            Manager.onEnvironmentStateChanged += EnvironmentStateChanged;
        }

        private void EnvironmentStateChanged(Environment_StateChanged evnt)
        {
            // State changes for any other environment type are ignored.
            if (evnt.environment is FirstCarSelect fcs)
            {
                fcs.BlockStandartAction();
                this.environment = fcs;
                // Removing the handler before adding it keeps exactly one subscription when the
                // same environment reports several state changes, so the popup is not shown more
                // than once per load.
                fcs.onResourceLoaded -= ResourcesLoaded;
                fcs.onResourceLoaded += ResourcesLoaded;
            }
        }

        private void ResourcesLoaded()
        {
            // The popup is built inside the callback passed to CheckOverlay, not right away.
            GUI.NotificatorBase.CheckOverlay(() =>
            {
                GUI.Popup.MessageBox popup = new GUI.Popup.MessageBox(Localization.GetString("popup.something_new_12.title"),
                    Localization.GetString("popup.something_new_12.text"));
                popup.BindCloseAction(() =>
                {
                    UnityEngine.Debug.Log("Все закрыто!");
                    environment.StartDialog();
                });
                
                popup.windowBack.Style("width:0.8sh;height:0.47sh;");
            });
        }

        protected override void Remove()
        {
            base.Remove();

            // Only the manager subscription is detached here.
            Manager.onEnvironmentStateChanged -= EnvironmentStateChanged;
        }
    }
}

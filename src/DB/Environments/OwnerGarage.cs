/*
 * Sets up the player's own garage and keeps its progress in step with the cloud save. LoadGarage
 * loads the garage bundle, builds the garage and pushes it as the current environment. The
 * constructor then either starts a cloud load or, when progress already came from the cloud, marks
 * the state up to date. ProcessCloudData, Activation, ShowRevisionSelector and
 * CloudConflictResolved pass one state field and one pending cloud copy between them. A newer
 * cloud revision puts the state into waitConflictResolve until the player picks a revision; only
 * the upToDate state lets Activation upload a fresh save.
 */
using DB.Cars;
using DB.GUI.Controllers;
using DB.Progress;
using DB.Progress.MetaData;
using DB.UI;
using LanteTra;
using LanteTra.Develop;
using LanteTra.UI;

using System;
using System.Collections.Generic;
using UnityEngine;
using DB.GUI.Garage;
using DB.Progress.Quests;
// using DB.UI.Tools; (no such namespace in this version)

namespace DB.Environments
{
    public class OwnerGarage : Garage
    {

        public GameObject pGO;
        /// <summary>
        /// Most recently built garage, assigned in the constructor.
        /// </summary>
        public static OwnerGarage current;

        /// <summary>
        /// Same controller object as the base gui field; the constructor assigns both from one
        /// instance.
        /// </summary>
        public new DB.GUI.Controllers.OwnerGarage garageGUI;

        /// <summary>
        /// Set to updatingCloudData while a load is in flight, waitConflictResolve while a newer
        /// cloud copy awaits a choice, and upToDate otherwise.
        /// </summary>
        CloudSincrinizationState _cloudState;
        public CloudSincrinizationState cloudState { get => _cloudState; }

        /// <summary>
        /// Cloud copy that is newer than the local root revision; non-null only while a conflict is
        /// pending.
        /// </summary>
        CloudSaveMetaData cloudMetadata;

        bool revisionSelectorOpen;

        bool testinited;

        public OwnerGarage()
        {
            current = this;

            // The atlas is locked under the key "garage" here and unlocked under the same key in
            // Remove.
            Atlas scrath = Atlas.LockTemporary("texture/gui/atlas/garage/", "garage");

            this.gui = this.garageGUI = new DB.GUI.Controllers.OwnerGarage(this);
            this.gui.camera3d = this.camera3d;
            // The GUI root is attached to the garage camera only after the camera reference has
            // been copied into the controller.
            this.garageCamera.AppendGUIController(this.gui.rootNode);

            if (!GameProgress.loadedFromCloud)
            {
                CheckCloudSave();
            }
            else
            {
                _cloudState = CloudSincrinizationState.upToDate;
            }
        }

        /// <summary>
        /// Returns true when any value lies outside ±0.0001, and logs the name with all values in
        /// that case; for example (0.00005, 0.2) logs and returns true, while (0, -0.00001) stays
        /// silent and returns false.
        /// </summary>
        bool Check(string name,params float[] different)
        {
            bool result = true;

            string line = string.Empty;

            foreach (float element in different)
            {
                line += element + ", ";

                if (element > 0.0001f || element < -0.0001f)
                {
                    result = false;
                }
            }

            if (!result)
            {
                Debug.Log(name + ":   " + line);
            }

            return !result;
        }

        bool firstActivaton = true;
        public override void Activation()
        {
            base.Activation();

            if (_cloudState == CloudSincrinizationState.upToDate)
            {
                // An upload needs both the up-to-date state and a last cloud save more than 1200
                // ingame-time units old: with lastCloudSave 500 it runs at ingameTime 1701 (500 <
                // 501) but not at 1700.
                if (GameMetaData.cloudSave.lastCloudSave < Statistics.ingameTime - 1200 && Social_Controller.active.cloudSaveRoutine == CloudSaveRoutineResult.sucess)
                {
                    CloudSaveRequest();
                }
            }
            else if(cloudMetadata != null)
            {
                ShowRevisionSelector();
            }

            // The premium reward check runs only on the first activation; every later activation
            // checks quests instead.
            if (firstActivaton)
            {
                firstActivaton = false;
                if(PlayerState.accauntType != UI.UserAccauntPresentation.Type.free)
                {
                    if(PlayerState.nextReward <= LanteTra.Application.localTime)
                    {
                        // After a 3.0-second timer the popup is opened through CheckOverlay.
                        new Timer(3.0f, () => { DB.GUI.NotificatorBase.CheckOverlay(() => { new DB.GUI.Popup.PremiumAccauntReward(); }); }, "PremiumRewrdOpened", false, null);
                    }
                }
            }
            else
            {
                DB.Progress.Quests.VisibleQuest.CheckComplitedQuests();
            }            
        }


        void CheckCloudSave()
        {
            // The state stays updatingCloudData until ProcessCloudData changes it, so Activation
            // neither uploads nor shows a selector in the meantime; a non-success result leaves it
            // there.
            _cloudState = CloudSincrinizationState.updatingCloudData;
            Social_Controller.active.CloudLoadRequest(ProcessCloudData);          
        }

        void ProcessCloudData(CloudSaveRequestResult cloudResult, CloudSaveMetaData cloudMetadata)
        {
            if (cloudResult == CloudSaveRequestResult.sucess)
            {
                // A cloud revision equal to or older than the local root revision needs no
                // resolution.
                if (cloudMetadata.revision <= GameMetaData.cloudSave.rootRevision)
                {
                    _cloudState = CloudSincrinizationState.upToDate;
                }
                else
                {
                    this.cloudMetadata = cloudMetadata;


                    try
                    {
                        // The binary game data is converted to JSON before the selector is shown.
                        this.cloudMetadata.SetJSON(GameProgress.ParseBinaryToJSON(this.cloudMetadata.gameData));
                    }
                    catch(Exception ex)
                    {
                        // On a parse failure the cloud copy is dropped and the state is left at
                        // updatingCloudData.
                        this.cloudMetadata = null;

                        DevTools.Report("CloudData parse Error", "Exception: " + ex.Message, ReportLevel.error);
                        return;
                    }

                    _cloudState = CloudSincrinizationState.waitConflictResolve;

                    // If the garage is not active yet, Activation opens the selector later because
                    // cloudMetadata is now set.
                    if (activated)
                    {
                        ShowRevisionSelector();
                    }
                }
            }
        }

        void ShowRevisionSelector()
        {
            // Only one selector is open at a time, so a second activation cannot open
            // another selector for the same conflict.
            if (revisionSelectorOpen) return;
            revisionSelectorOpen = true;
            new GameRevisionSelector(cloudMetadata, CloudConflictResolved);
        }

        /// <summary>
        /// The state is reset whichever revision was chosen, and the flag is cleared so that a
        /// later conflict can open a new selector.
        /// </summary>
        void CloudConflictResolved(bool isCloud)
        {
            _cloudState = CloudSincrinizationState.upToDate;
            cloudMetadata = null;
            revisionSelectorOpen = false;
        }

      

        public void CloudSaveRequest()
        {
            // Revision and time are captured now.
            int revision = GameMetaData.cloudSave.currentRevision;

            int lastGT = Statistics.ingameTime;

            // The revision and the time are recorded before the data is packed, so the uploaded
            // game holds them as synced (a device keeping it sees no conflict), and whatever the
            // upload's success flag is.
            GameMetaData.cloudSave.rootRevision = revision;
            GameMetaData.cloudSave.lastCloudSave = lastGT;

            byte[] saveData = GameProgress.GetProgressSaveData();

            Social_Controller.active.CloudSaveRequest(lastGT, revision, saveData, (bool success) =>
            {
                // The progress is saved locally on completion whatever the success flag is.
                GameProgress.ForseSave();
            });
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// The callback pops the current environment before it builds the garage and pushes it. Any
        /// exception is logged and onReady is then not called.
        /// </summary>
        public static void LoadGarage(Action<OwnerGarage> onReady)
        {
            BundleManager.LoadBundle("location/loc_garage", "playerGarage", delegate (BundleDescriptor bundle)
            {
                string step = string.Empty;
                try
                {
                    // The shared sound listener is released before the old environment is popped.
                    SoundManager.ReleaseSharedListener();

                    LanteTra.Environment.PopEnvironment();

                    step = "CreateGarage";
                    OwnerGarage res = new OwnerGarage();

                    step = "Push";
                    LanteTra.Environment.PushEnvironment(res);

                    step ="OnReady";
                    onReady?.Invoke(res);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Garage init exception " + ex.Message + "\n" + ex.StackTrace);
                }
            }, false); 
        }
        /// <summary>
        /// Frees the atlas lock taken in the constructor.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            Atlas.UnlockTemporary("garage");
        }
    }
}

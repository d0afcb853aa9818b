/*
 * Hosts the photo studio screen. It snapshots the garage camera image, locks the studio atlas and
 * race sounds, builds the GUI with an effect camera, and owns the physics world used by studio
 * cars. One studio is held at a time: SwitchToStudio creates and prepares it, ChangeStudio removes
 * the current one first, and the back action either leaves the environment or returns to the
 * selector. Each Update steps physics before updating the studio.
 */
using System;
using System.Collections.Generic;
using DB.Cars;
using DB.Physic.Car;
using LanteTra;
using LanteTra.Preferences;
using UnityEngine;
using LanteTra.UI;

namespace DB.Environments.PhotoStudio
{
    public class StudioEnvironment: LanteTra.Environment
    {
        public StudioGUI studioGUI;
        Studio currentStudio;
        GUI.Cameras.GarageEffectCamera effectCamera;

        public readonly Physic.World world;
        readonly MainGameCamera garageCamera;
        RenderTexture garageSnapshot;

        

        public StudioEnvironment(MainGameCamera garageCamera)
        {
            this.garageCamera = garageCamera;
            
            // Resources are loaded before the GUI because StudioGUI receives garageSnapshot.
            InitResources();
            CreateGUI();

            world = new Physic.World();

            PushEscapeAction(EscapeAction);
        }

        bool EscapeAction()
        {
            // With no studio open, the environment is popped. Otherwise the studio decides whether
            // back returns to the selector. The method returns false in every case.
            if(currentStudio==null)
            {
                LanteTra.Environment.PopEnvironment();
            } else if( currentStudio.EscapeAction())
            {
                 currentStudio.Remove();
                 currentStudio = null;
                 Debug.Log("Switch selector");
                SwitchToSelector();
                Debug.Log("Switched");
            }

            return false;
        }

        void InitResources()
        {
            RenderTexture source = garageCamera.CaptureScreenAndStopRendering();
            // The capture is copied into a texture of its own before rendering continues.
            garageSnapshot = new RenderTexture( source);
            Graphics.Blit(source, garageSnapshot);
            garageCamera.ContinueRendering();

            MapViewNew.mapAtlas = Atlas.LockTemporary("texture/gui/atlas/photoStudio/","photoStudio");
            CachManager.LoadSoundAsset("race",()=>{});
        }

        void ReleaseResources()
        {
            Atlas.UnlockTemporary("photoStudio");
            CachManager.UnloadSoundAsset("race");
            UnityEngine.Object.Destroy(garageSnapshot);
        }

        void CreateGUI()
        {
            effectCamera = new GUI.Cameras.GarageEffectCamera();

            this.gui = this.studioGUI = new StudioGUI(this, garageSnapshot);
            camera3d = effectCamera;
            gui.camera3d = effectCamera;
        }

        internal void SwitchToStudio(string name)
        {
            Debug.Log("STS in Env");
            currentStudio = Studio.Create(name, this);
            
            studioGUI.SwitchToStudio(currentStudio);
            currentStudio.PrepareStudio();

            LanteTra.Application.ExecuteAfterUpdate(()=>{
                Metrics.LogEvent("photoStoudio", new MetricEventParam("Studio", name));
            });
        }

        internal void ChangeStudio(string name)
		{
            // The previous studio is removed before the new one is created.
            if( currentStudio != null)
            {
                currentStudio.Remove();
                currentStudio = null;
            }
            
            SwitchToStudio(name);
        }

        internal void SwitchToSelector()
        {
            studioGUI.SwitchToSelector();
        }

        public void RegisterCar(Car car) {
            // The CarPhysic object is not stored here; the lines below reach it through
            // car.physic.
            new CarPhysic(car, world);

            car.physic.control.steerAngle = 0;
            car.physic.Prewarm(150);
        }

        public override void Update () {
            base.Update();
            
            // Physics steps with the frame time before the studio updates.
            world.Update( Time.deltaTime);
            if(currentStudio!=null)
                currentStudio.Update();
        }

        public override void Remove()
        {
            base.Remove();
            
            // Releases the snapshot, atlas lock and sound asset taken in InitResources.
            ReleaseResources();
            PopEscapeAction();
        }
    }
}

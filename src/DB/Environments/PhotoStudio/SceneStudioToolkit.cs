/*
 * A bottom-menu toolkit for scene studios. It opens with a cars tab and pushes a fresh car-control
 * tab each time the studio reports a non-null active car. It can hide or show the bottom menu
 * together with the capture button.
 */
using DB.Cars;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public class SceneStudioToolkit : StudioToolkit
    {
        private SceneStudio sceneStudio;
        private StudioCarBinding activeCar;
        private StudioCC cameraController;
        
        public SceneStudioToolkit(SceneStudio sceneStudio):base(sceneStudio)
        {
            this.sceneStudio = sceneStudio;
            // The handler is attached before CreateGUI, so it is in place before any car is placed
            // once the scene loads.
            this.sceneStudio.onActiveCarChanged += StudioActiveCarChanged;
            CreateGUI();
        }

        private void CreateGUI()
        {
            bottomMenu.PushTab(new CarsTap());
        }

        public void HideBottomMenu()
        {
            bottomMenu.Hide();
            capturePhotoButton.Hide();
        }

        public void ShowBottoMmenu()
        {
            bottomMenu.Show();
            capturePhotoButton.Show();
        }

        /// <summary>
        /// A null car only clears the stored reference. Each non-null car pushes a new
        /// CarControlTab on top of the stack and reveals the capture button.
        /// </summary>
        private void StudioActiveCarChanged(StudioCarBinding activeCar)
        {
            this.activeCar = activeCar;
            if (activeCar != null)
            {
                CarControlTab tab = new CarControlTab(activeCar, false);
                bottomMenu.PushTab(tab);
                capturePhotoButton.Show();
                
            }
        }

        internal void SetTargetCamera(StudioCC cameraController)
        {
            this.cameraController = cameraController;
        }

        public override void Remove()
        {
            base.Remove();
        }
    }
}

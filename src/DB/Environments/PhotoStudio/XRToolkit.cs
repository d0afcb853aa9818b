/*
 * Runs the AR studio toolkit, which drives the car placement flow from the studio's state. During
 * positioning, it shows either a find-surface hint or a transform hint with a PLACE button,
 * rechecked every frame in Update. Horizontal drags rotate the car and pinches scale it. Once the
 * car is placed, the hints go away and the bottom menu and capture button appear. The PLACE button
 * ends positioning by calling ConfirmCarPlace.
 */
using DB.Cars;
using DB.GUI;
using LanteTra;
using LanteTra.UI;
using System.Collections.Generic;
using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public class XRToolkit : StudioToolkit
    {
        public readonly AR_Studio arStudio;

        private StudioCarBinding activeCar;

        #region Car positioning Components
        private Element hint_FindPlane;
        private Element hint_TransformCar;
        private ButtonShared placeCarButton;
        #endregion


        public XRToolkit(AR_Studio arStudio) : base(arStudio)
        {
            this.arStudio = arStudio;
            this.arStudio.onStateChanged += StudioStateChanged;
            this.arStudio.onActiveCarChanged += StudioActiveCarChanged;

            CreateGUI();
             
        }

        /// <summary>
        /// Each non-null active car pushes a new car-control tab, built from the studio's
        /// activeCar.
        /// </summary>
        private void StudioActiveCarChanged(StudioCarBinding activeCar)
        {
            Debug.Log("Car changed! ");
            this.activeCar = activeCar;

            if(activeCar != null)
            {
                bottomMenu.PushTab(new CarControlTab(arStudio.activeCar, true));
            }                        
        }

        /// <summary>
        /// The cars tab is pushed now, but the menu stays hidden until the studio reaches
        /// carPlaced.
        /// </summary>
        private void CreateGUI()
        {
            CreateCarPositioningGUI();
            bottomMenu.PushTab(new CarsTap());
            bottomMenu.Hide();
        }

        private void CreateCarPositioningGUI()
        {
            // Both hints share the same place on screen, and UodateCarPositioning shows only one
            // of them at a time.
            hint_FindPlane = new Label(new ScreenHeight(0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top).
            SetText("SLOWLY MOVE THE DEVICE LEFT AND RIGHT TO DETECT SURFACE").
            Style("width:100%;height:0.07sh;top:0.1sh;z-index:20;").
            IgnoreEvents(true).
            AppendTo(this).
            Show();

            hint_TransformCar = new Label(new ScreenHeight(0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top).
                SetText("DRAG TO ROTATE AND PINCH TO SCALE").
                Style("width:100%;height:0.07sh;top:0.1sh;z-index:20;").
                IgnoreEvents(true).
                AppendTo(this).
                Hide();
            placeCarButton = new NotificationButtonGreen("PLACE", () => {
                arStudio.ConfirmCarPlace();
            }).
                Style("center:0px;bottom:0.1sh;width:0.6sh;z-index:20;").
                AppendTo(this).
                Hide() as NotificationButtonGreen;           
        }

        /// <summary>
        /// While carPositioningMissed is true, only the find-surface hint shows. Otherwise the
        /// transform hint and the PLACE button show. This runs on entering carPositioning and every
        /// frame in that state.
        /// </summary>
        private void UodateCarPositioning()
        {
            if (arStudio.carPositioningMissed)
            {
                hint_FindPlane.Show();
                hint_TransformCar.Hide();
                placeCarButton.Hide();
            }
            else
            {
                hint_FindPlane.Hide();
                hint_TransformCar.Show();
                placeCarButton.Show();
            }
        }

        private void StudioStateChanged(AR_Studio_State state)
        {
            switch (state)
            {
                case AR_Studio_State.preparing:
                    break;
                case AR_Studio_State.carPositioning:
                    bottomMenu.Hide();
                    capturePhotoButton.Hide();

                    // This is called right away, so the hints are correct before the first Update.
                    UodateCarPositioning();
                    break;
                case AR_Studio_State.carPlaced:
                    SwitchToCarPlaced();
                    bottomMenu.Show();
                    capturePhotoButton.Show();
                    break;
                default:
                    break;
            }
        }

        private void SwitchToCarPlaced()
        {
            hint_FindPlane.Hide();
            hint_TransformCar.Hide();
            placeCarButton.Hide();
        }

        protected override void Transform_Translate(Vector3 translate)
        {            
            switch (arStudio.state)
            {
                case AR_Studio_State.carPositioning:
                    // translate.x is in screen heights, so a drag across half the screen height
                    // passes 1.0 to ModifyRotation.
                    arStudio.ModifyRotation(translate.x * 2);
                    break;
                case AR_Studio_State.carPlaced:
                    break;
                default:
                    break;
            }            
        }

        protected override void Transform_Scale(float scale)
        {            
            switch (arStudio.state)
            {
                case AR_Studio_State.carPositioning:
                    // The pinch ratio is passed on unchanged; for example, 1.05 after a 5% spread.
                    arStudio.ModifyCurrentScale(scale);
                    break;
                default:
                    break;
            }
        }

        protected override void Transform_Rotate(float rotation)
        {            
            switch (arStudio.state)
            {
                case AR_Studio_State.carPositioning:
                    break;
                default:
                    break;
            }
        }

        #region Overrides Rect.cs
        /// <summary>
        /// Update polls for plane detection each frame, because no state change is raised when
        /// positioning is missed or found.
        /// </summary>
        public override void Update()
        {
            base.Update();
            switch (arStudio.state)
            {
                case AR_Studio_State.carPositioning:
                    UodateCarPositioning();
                    break;
                default:
                    break;
            }
        }
        #endregion

        public override void Remove()
        {
            base.Remove();
        }
    }
}

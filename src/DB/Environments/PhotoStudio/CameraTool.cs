/*
 * Two photo-studio tools. AddCarTools lays out a tappable slot for each owned car in a horizontal
 * scroller; a tap closes the tool and places a clone of that car in the studio. CameraTool borrows
 * the studio scene's transform controller in SetTab and turns its gestures into camera moves: a
 * drag that starts near the screen centre rotates the camera, a drag elsewhere pans it, and a
 * pinch dollies it. Remove gives the controller back, unsubscribes the handlers and restores the
 * bottom menu that SetTab hid.
 */
using LanteTra;
using LanteTra.Develop;
using LanteTra.UI;
using LanteTra.UI.Animations;

using DB.Cars;
using DB.GUI;

using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public class AddCarTools : Tool
    {
        readonly Studio studio;

        ScrollingZoneHorizontal scroller;

        public AddCarTools(Studio studio)
        {
            this.studio = studio;
        }

        protected override void BaseInit()
        {
            base.BaseInit();

            Style("height:0.18sh;width:1.3sh;bottom:0.20sh;center:0px;");
            scroller = new ScrollingZoneHorizontal().Style("width:100%;height:100%;").AppendTo(this) as ScrollingZoneHorizontal;

        }

        protected override void CreateContent()
        {
            base.CreateContent();

            float height = LanteTra.UI.GUI.screenHeight;

            // Slots are spaced by 0.30 screen heights, starting 0.015 screen heights in; at a
            // height of 1000 px three cars sit at 15, 315 and 615, and the scroll size ends up at
            // 915.
            int xStep = (int)(0.30f * height);

            int offset = (int)(0.015f * height);


            Car.ForeachOwnedCar(car =>
            {
                CarSlot slot = new CarSlot(car);

                slot.left = new Unit(offset);
                slot.AppendTo(scroller);
                // Each handler captures its own car, so the tap adds the car that was shown in
                // that slot.
                slot.onTap += (s, e) => { AddCar(car); };

                offset += xStep; 
            });

            scroller.scrollingZoneSize = offset;
        }

        void AddCar(Car car)
        {
            // Closing the tool first deactivates it before the car is placed.
            stackedTab.SetActiveTool(null);

            studio.PlaceNewCar(car.Clone(true));
        }
    }

    public class CameraTool : Tool
    {
        /// <summary>
        /// Each curve maps a gesture speed (the movement divided by the smoothed frame time) to a
        /// multiplier.
        /// </summary>
        AnimationCurve cameraRotationAcceleration;
        AnimationCurve carMoveAcceleration;
        AnimationCurve cameraScaleAcceleration;
        ButtonShared confirmButton;

        public CameraTool() : base()
        {
        }

        protected override void BaseInit()
        {
            base.BaseInit();

            cameraRotationAcceleration = LanteTra.Tools.Unity.Common.CurveDeserealize("0.01:4.999998:25.7488:25.7488;1.208423:229.2572:487.924:487.924");

            carMoveAcceleration = LanteTra.Tools.Unity.Common.CurveDeserealize("0.346449:0.3459941:1.955925:1.955925;0.4810332:1.000015:0:0;1.000909:0.9999793:0:0;1.602012:9.235383:18.9256:18.9256");

            cameraScaleAcceleration = LanteTra.Tools.Unity.Common.CurveDeserealize("0.02:0.0499878:0.3480753:0.3480753;1.894399:8.616135:1:1");

            SetSprite(atlas["gismo.cameraRotation"]).Style("color:#fff;center:0px;middle:0px;").IgnoreEvents(true);
        }

        protected override void CreateContent()
        {
            base.CreateContent();

            // The button is appended to the UI root rather than to the tool, so Remove has to
            // remove it separately.
            confirmButton = new NotificationButtonGreen("ОК", ()=> { stackedTab.SetActiveTool(null); }).Style("center:0px;bottom:0.03sh;width:0.4sh;z-index:20;").AppendToRoot() as NotificationButtonGreen;
        }

        SceneStudio sceneStudio;
        TransformController transformController;
        public StudioCC cameraController;
        public UnityEngine.Camera targetCamera;

        internal override void SetTab(StackedTab stackedTab)
        {
            base.SetTab(stackedTab);

            // The studio has to be a SceneStudio; the transform controller locked here is released
            // in Remove.
            sceneStudio = stackedTab.ownerMenu.toolkit.studio as SceneStudio;
            cameraController = sceneStudio.cameraController;
            transformController = sceneStudio.LockTransform();
            targetCamera = cameraController.camera.unityCamera;

            transformController.onControllStateChanged += OnControllStateChanged;
            transformController.onTranslate += OnTranslate;
            transformController.onScale += OnScale;

            sceneStudio.studioToolkit.HideBottomMenu();
        }

        /// <summary>
        /// When true, drags rotate the camera; when false, they pan it.
        /// </summary>
        bool rotationLocked;
        /// <summary>
        /// A touch within 0.18 screen heights of the centre selects rotation; on 1920×1080 a touch
        /// at (1000, 600) is 72 px away, about 0.067, so drags rotate the camera. Other states
        /// leave the flag unchanged.
        /// </summary>
        void OnControllStateChanged(TransformController.ControlState state)
        {
            switch (state)
            {
                case TransformController.ControlState.single_touch:
                    {
                        Vector2 touchPos = transformController.lastFingerPosition;
                        Vector2 screenCenter = new Vector2(LanteTra.UI.GUI.screenWidth / 2.0f, LanteTra.UI.GUI.screenHeight / 2.0f);
                        float distance = (touchPos - screenCenter).magnitude / LanteTra.UI.GUI.screenHeight;

                        rotationLocked = distance < 0.18f;
                    }
                    break;
            }
        }

        void OnTranslate(Vector3 translate)
        {
            if (rotationLocked)
            {
                // The pitch speed is scaled by 0.6 before the curve lookup, and the yaw speed is
                // not.
                cameraController.AddPitch(translate.y * cameraRotationAcceleration.Evaluate(Mathf.Abs(translate.y / Time.smoothDeltaTime * 0.6f)));
                cameraController.AddYaw(translate.x * cameraRotationAcceleration.Evaluate(Mathf.Abs(translate.x / Time.smoothDeltaTime)));
            }
            else
            {
                float factor = carMoveAcceleration.Evaluate(translate.magnitude / Time.smoothDeltaTime);
                // X is negated so that the view follows the finger.
                cameraController.Translate(new Vector2(-translate.x, translate.y) * factor);
            }
        }

        void OnScale(float scale)
        {
            DevTools.Report("factor " + Mathf.Abs(1.0f - scale) / Time.smoothDeltaTime, string.Empty, ReportLevel.warning);
            // With scale 0.98 and a smoothed delta of 0.02 the speed is 1.0; the curve value at
            // 1.0 times 0.02 is applied as a negative dolly because the scale is below 1.
            float factor = cameraScaleAcceleration.Evaluate(Mathf.Abs(1.0f - scale) / Time.smoothDeltaTime) * Time.smoothDeltaTime;
            cameraController.Dolly(scale < 1 ? -factor : factor);
        }

        /// <summary>
        /// Left empty so that taps on the tool's root have no effect here.
        /// </summary>
        protected override void RootTap(Element pSender, LanteTra.UI.Event pEvent)
        {
           
        }

        public override void Remove()
        {
            base.Remove();
            sceneStudio.ReleaseTransform();
            transformController.onControllStateChanged -= OnControllStateChanged;
            transformController.onTranslate -= OnTranslate;
            transformController.onScale -= OnScale;

            sceneStudio.studioToolkit.ShowBottoMmenu();
            confirmButton.Remove();
        }
    }
}

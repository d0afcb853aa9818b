/*
 * Runs an abstract scene-based photo studio. The constructor builds an area holder, the toolkit
 * and the StudioCC camera; a subclass then calls SetAreasList. PrepareStudio loads the scene
 * bundle, and the load callback places a clone of the selected car under the area holder.
 * Single-finger input from the toolkit's TransformController either drags the car or spins it. The
 * choice is made once, when the finger goes down, by how close the touch is to the car's centre on
 * screen. LockTransform lets another caller take over that input until ReleaseTransform.
 */
using DB.Cars;
using LanteTra;
using LanteTra.Tools.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using D = LanteTra.Tools.Unity.Common;

namespace DB.Environments.PhotoStudio
{
    /// <summary>
    /// Describes one area. areaOrigin is placed on X and Z (its y goes to world Z). size holds
    /// half-extents for clamping the car and the camera. height caps the camera's height.
    /// </summary>
    public struct SceneArea
    {
        public Vector2 areaOrigin;
        public Vector2 size;
        public float height;

        public SceneArea(Vector2 areaOrigin, Vector2 size, float height)
        {
            this.areaOrigin = areaOrigin;
            this.size = size;
            this.height = height;
        }
    }

    public abstract class SceneStudio : Studio
    { 
		private readonly string scenePath;
        public readonly GameObject areaHolder;

        private AnimationCurve cameraRotationAcceleration;
        private AnimationCurve carMoveAcceleration;
        public StudioCC cameraController { get; private set; }
        private Camera targetCamera;
        public SceneStudioToolkit studioToolkit { get; private set; }
        private TransformController transformController;
        private bool carLocked;
        private bool ovverideTransform;


        /// <summary>
        /// areaHolder must exist before CreateGUI, because the StudioCC constructor reads
        /// areaHolder.transform.
        /// </summary>
        public SceneStudio(string scenePath, StudioEnvironment environment):base(environment)
		{            
            areaHolder = new GameObject("areaHolder");
			this.scenePath = scenePath;
            BaseInit();
            CreateGUI();

        }

        private void BaseInit()
        {
            // Both curves map a drag speed to a gain factor. The camera curve is used for car
            // rotation and the move curve for car translation.
            cameraRotationAcceleration = D.CurveDeserealize("0.01:4.999998:25.7488:25.7488;1.208423:229.2572:487.924:487.924");

            carMoveAcceleration = D.CurveDeserealize("0.346449:0.3459941:1.955925:1.955925;0.45:1.000015:0:0;0.85:0.9999793:0:0;1.312497:9.235383:18.9256:18.9256");
        }

        private SceneArea[] areas;

        private SceneArea currentArea;

        public event Action<SceneArea> onAreaChanged;

        /// <summary>
        /// Must be given at least one area, because areas[0] throws on an empty array. StudioCC
        /// subscribes to onAreaChanged inside the base constructor, so it already hears the first
        /// area when a subclass constructor calls this.
        /// </summary>
        protected void SetAreasList(params SceneArea[] areas)
        {
            this.areas = areas;

            currentArea = areas[0];
            areaHolder.transform.position = new Vector3(currentArea.areaOrigin.x, 0, currentArea.areaOrigin.y);
            if (onAreaChanged != null) onAreaChanged(currentArea);
        }

        /// <summary>
        /// Valid only after SetAreasList has run, because areas is null before that.
        /// </summary>
        public int GetAreasCount()
        {
            return areas.Length;
        }

        public SceneArea GetArea(int index)
        {
            return areas[index];
        }

        /// <summary>
        /// StudioCC is created after the toolkit and handed to it. The target camera is taken from
        /// the environment's GUI 3D camera, which is used to project the car onto the screen.
        /// </summary>
        private void CreateGUI()
        {
            studioToolkit = new SceneStudioToolkit(this);
            SetToolkit(studioToolkit);
            cameraController = new StudioCC(this);
            environment.cameraController = cameraController;
            studioToolkit.SetTargetCamera(cameraController);
            targetCamera = environment.gui.camera3d.unityCamera;

            transformController = studioToolkit.transformController;
            transformController.onControllStateChanged += OnControllStateChanged;
            transformController.onTranslate += OnTranslate;
        }

        /// <summary>
        /// While the override flag is set, both input handlers below return at once, so the caller
        /// alone reacts to the returned controller. The car gizmo is hidden until ReleaseTransform.
        /// </summary>
        public TransformController LockTransform()
        {
            ovverideTransform = true;
            if (activeCar != null)
                activeCar.DisableGismo();

            return transformController;
        }

        public void ReleaseTransform()
        {
            ovverideTransform = false;
            if (activeCar != null)
                activeCar.EnableGismo();
        }

        private void OnControllStateChanged(TransformController.ControlState state)
        {
            if (ovverideTransform)
                return;

            if (activeCar == null)
                return;

            switch (state)
            {
                case TransformController.ControlState.single_touch:
                    Vector2 contactPos = transformController.lastFingerPosition;
                    Vector3 carScreenPos = targetCamera.WorldToScreenPoint(activeCar.centerPosition);
                    // The projected y is flipped to measure from the top, matching the finger
                    // position. The distance is divided by screen height. For example, on a 1000
                    // px tall screen, a touch 100 px from the car centre gives 0.1.
                    float distanceFromCarCenter = (contactPos - new Vector2(carScreenPos.x, LanteTra.UI.GUI.screenHeight - carScreenPos.y)).magnitude / LanteTra.UI.GUI.screenHeight;

                    // This runs only when the state switches to single_touch, so the
                    // move-or-rotate choice holds for the whole drag. With 0.1 from the example
                    // above, the car is locked and will be dragged.
                    carLocked = distanceFromCarCenter < 0.16f;

                    break;
            }
        }

        private void OnTranslate(Vector3 translate)
        {
            if (ovverideTransform)
                return;

            if (activeCar == null)
                return;

            if (carLocked)
            {
                Vector3 newCarLocalPosition = activeCar.localPosition;

                // This vector points from the car to the camera. It is flattened onto the ground
                // and normalised below, so only the horizontal heading counts.
                Vector3 cameraForward = targetCamera.transform.position - activeCar.position;
                Debug.Log("Forward " + cameraForward);
                cameraForward.y = 0;
                cameraForward.Normalize();

                // Worked example: if the car-to-camera vector is (0,0,1), Cross(down, it) gives
                // (-1,0,0). This is the screen-right direction for a camera that looks back along
                // -Z.
                Vector3 cameraRight = Vector3.Cross(Vector3.down, cameraForward);

                // Horizontal finger motion moves the car along screen right. Positive translate.y
                // moves it toward the camera.
                Vector3 translateDirection = cameraRight * translate.x + cameraForward * translate.y;
                // The finger speed, in screen heights per second, is looked up on the move curve
                // to scale the step.
                newCarLocalPosition += translateDirection * carMoveAcceleration.Evaluate(translateDirection.magnitude / Time.smoothDeltaTime);

                // The car is clamped to a rectangle of ±size in holder-local space. For the
                // garage, size (6,6) keeps x and z within [-6, 6] around the area origin.
                if (newCarLocalPosition.x < -currentArea.size.x)
                    newCarLocalPosition.x = -currentArea.size.x;
                if (newCarLocalPosition.x > currentArea.size.x)
                    newCarLocalPosition.x = currentArea.size.x;
                if (newCarLocalPosition.z < -currentArea.size.y)
                    newCarLocalPosition.z = -currentArea.size.y;
                if (newCarLocalPosition.z > currentArea.size.y)
                    newCarLocalPosition.z = currentArea.size.y;

                activeCar.localPosition = newCarLocalPosition;
            }
            else
            {
                // If the drag did not start near the car, horizontal motion turns the car about Y.
                // The turn amount is -translate.x scaled by the rotation curve at that horizontal
                // speed.
                activeCar.Rotate(new Vector3(0, -translate.x * cameraRotationAcceleration.Evaluate((Mathf.Abs(translate.x / Time.smoothDeltaTime)))));
            }
        }

		/// <summary>
		/// The bundle loads through a callback, so the scene and car only appear later, in
		/// SceneLoaded.
		/// </summary>
		public override void PrepareStudio()
        {
            base.PrepareStudio();
            LoadScene(scenePath);
		}

		private void LoadScene(string path)
        {            
			LanteTra.BundleManager.LoadBundle(path, "PhotoScene", bundle => SceneLoaded(bundle));
		}

		/// <summary>
		/// Overrides must call this first. For example, GarageScene reads environment.sceneGO,
		/// which is only valid after SetScene.
		/// </summary>
		protected virtual void SceneLoaded(BundleDescriptor bundle)
        {            
            environment.SetScene(bundle);

            /* Place new car */
			PlaceNewCar(Car.selected.Clone(true));
        }

        /// <summary>
        /// The holder is reparented before its localPosition is zeroed, so the car lands exactly on
        /// the area origin. The gizmo is bound to the same camera that OnControllStateChanged uses
        /// for hit testing.
        /// </summary>
        public override void PlaceNewCar(Car car)
        {
            base.PlaceNewCar(car);
            StudioCarBinding carBinding = AddCar(car);
            carBinding.CreateCubemapRenderer();
            carBinding.CreateGismo(this.targetCamera);

            carBinding.holderTransform.parent = areaHolder.transform;
            carBinding.localPosition = Vector3.zero;
            SetActiveCar(carBinding);
        }

        public override void Remove()
        {
            base.Remove();            
            environment.RemoveScene(true);
            // The holder was made by this studio: it goes with it (its cars are already removed).
            UnityEngine.Object.Destroy(areaHolder);

        }
    }
}

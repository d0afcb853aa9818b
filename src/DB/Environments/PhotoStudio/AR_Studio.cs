/*
 * Runs the AR Foundation photo studio by attaching session, plane tracking, camera background and
 * pose tracking to the environment camera, then placing the car on a detected plane. A plane added
 * in an early state clones the selected car. While the state is carPositioning, each Update
 * raycasts from the screen center and moves, rotates and scales the car onto the hit.
 * ConfirmCarPlace moves to carPlaced and binds the car to the last hit plane. An unsupported
 * device switches the environment to XR_Simple; otherwise the first state past availability
 * checking marks the studio ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using UnityEngine.Experimental.XR;
using UnityEngine.SpatialTracking;

// using Assets.Scripts.DB.Attributes; (no such namespace in this version)
using DB.Cars;
using LanteTra;
using DB.Physic;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using LanteTra.Preferences;
using DB.Physic.Car;
using DB.GUI.PaintTool;
using DB.GUI.TechDetainButton;
// using DB.Physic.Car.Events; (no such namespace in this version)

namespace DB.Environments.PhotoStudio
{
    /// <summary>
    /// Declaration order matters, because planeAdded compares states with &lt;= to decide which
    /// states still accept a new car.
    /// </summary>
    public enum AR_Studio_State
    {
        initing,
        /// <summary>
        /// The studio is preparing (the same value as initing).
        /// </summary>
        preparing = initing,
        trackingPlane,
        carPositioning,
        carPlaced
    }
    
    /// <summary>
    /// Pairs a detected plane with a physics ground sized from the plane's extents, and removes
    /// both together.
    /// </summary>
    class ARPlaneBinding
    {
        public readonly ARPlane arPlane;
        public readonly PhysicGround physicGround;

        public ARPlaneBinding(ARPlane arPlane, DB.Physic.World world)
        {
            this.arPlane = arPlane;
            physicGround = new PhysicGround( arPlane.extents.x, arPlane.extents.y, world);
        }

        public void Remove()
        {
            GameObject.Destroy(arPlane.gameObject);
            physicGround.Remove();
        }
    }

    public class AR_Studio: Studio
    {
        readonly XRToolkit xrToolkit;

        private List<ARPlaneBinding> planeBinding;

        GameObject AR_SessionOriginHolder;
        GameObject AR_SessionHolder;

        private ARSession session;
        private ARSessionOrigin sessionOrigin;
        private ARCameraBackground arCameraBackground;
        private TrackedPoseDriver arCameraPoseDriver;
        private ARPlaneManager arPlaneManager;

        private AR_Studio_State _state;
        
        public AR_Studio(StudioEnvironment environment) : base(environment)
        {
            planeBinding = new List<ARPlaneBinding>(10);
            xrToolkit = new XRToolkit(this);
            SetToolkit(xrToolkit);
            ResetTransformation();
        }

        public event Action<AR_Studio_State> onStateChanged;


        /// <summary>
        /// Every assignment raises onStateChanged, even when the value does not change.
        /// </summary>
        public AR_Studio_State state
        {
            get{ return _state;}
            set{
                _state=value;
                if(onStateChanged!=null)
                    onStateChanged(value);
            }
        }

        public float currentCarScale;
        public float currentCarRotation;

        private float globalScale = 1;
        private bool globalScaleSelected = false;

        public override void PrepareStudio()
        {
            base.PrepareStudio();
            LoadScene();
            PrepareAR_Foundetion();
            // Assigned after PrepareAR_Foundetion subscribes StateChanged, so this first
            // assignment already masks out culling layer 31.
            state = AR_Studio_State.initing;
        }
        
        void PrepareAR_Foundetion()
        {

			AR_SessionHolder = new GameObject("AR_SessionHolder");
            AR_SessionOriginHolder = new GameObject("AR_SessionOriginHolder");

            GameObject cameraObject = environment.GetCamera().goCamera;

			// The camera becomes a child of the session origin so the session can move it. Remove
			// unparents it before destroying the holder.
			cameraObject.transform.parent = AR_SessionOriginHolder.transform;
			arCameraBackground = cameraObject.AddComponent<ARCameraBackground>();
			arCameraPoseDriver = cameraObject.AddComponent<TrackedPoseDriver>();
			// Feeds the device color camera pose into the camera transform.
			arCameraPoseDriver.SetPoseSource(TrackedPoseDriver.DeviceType.GenericXRDevice, TrackedPoseDriver.TrackedPose.ColorCamera);
				
            sessionOrigin = AR_SessionOriginHolder.AddComponent<ARSessionOrigin>();
			arPlaneManager = AR_SessionOriginHolder.AddComponent<ARPlaneManager>();
            session = AR_SessionHolder.AddComponent<ARSession>();

			arPlaneManager.planePrefab = Resources.Load<GameObject>("misc/AR_Plane_visuzlizer");

			ARSubsystemManager.systemStateChanged += ARSubsystemStateChanged;

			arPlaneManager.planeAdded += ArPlaneManager_planeAdded;

            onStateChanged += StateChanged;
        }

        void StateChanged(AR_Studio_State state)
        {
            // Layer 31 is rendered only during car positioning; every other state masks it out.
            if(state == AR_Studio_State.carPositioning)
                environment.GetCamera().unityCamera.cullingMask |= 1<<31;
            else
                environment.GetCamera().unityCamera.cullingMask &= ~(1<<31);
        }
        
        void LoadScene()
        {
            BundleManager.LoadBundle("location/studio_ar", "studio_AR", (BundleDescriptor bandle)=>{
                environment.SetScene( bandle);
            },false);
        }

        void ArPlaneManager_planeAdded(ARPlaneAddedEventArgs evnt)
        {
            // Because preparing equals initing, this accepts initing, trackingPlane and
            // carPositioning, so every plane added before placement adds a fresh clone of the
            // selected car.
            if(this.state<=AR_Studio_State.carPositioning)
            	PlaceNewCar(Cars.Car.selected.Clone(true));
        }

        void ResetTransformation()
        {
            // Once a global scale has been chosen, the user scale carries over to the next car.
            // Rotation is reset every time.
            if(!globalScaleSelected)
                currentCarScale = 1;
            currentCarRotation = 0;
        }

        public void ModifyCurrentScale(float coef)
        {
            currentCarScale *= coef;

            // Clamped to the range 0.3 to 4. For example, 3 times 1.5 gives 4.5, which is stored
            // as 4.
            if(currentCarScale > 4)
                currentCarScale = 4;
            if(currentCarScale < 0.3f)
                currentCarScale = 0.3f;
        }
        public void ModifyRotation(float rotation)
        {
            // Radians with inverted sign; CarPlacing converts the value to degrees.
            currentCarRotation -= rotation;
        }
        
        public override void PlaceNewCar(Car car)
		{
            base.PlaceNewCar(car);
            
            ResetTransformation();

            var bindCar = AddCar(car);

            state = AR_Studio_State.carPositioning;

			SetActiveCar(bindCar);
        }
        
        public override void RepositionCar(StudioCarBinding activeCar)
        {
            base.RepositionCar(activeCar);

            state = AR_Studio_State.carPositioning;
            // Inverse of the placement formula scale = globalScale * currentCarScale. A holder
            // scale of 0.3 with a global scale of 0.2 restores 1.5.
            currentCarScale = this.activeCar.holderTransform.localScale.x / globalScale ;
        }

        float GetScale(float distance)
        {
            // Combined with the 0.5 factor in CarPlacing, the global scale is distance / 10. For
            // example, it is 0.2 for a camera 2 units from the first hit.
            float result = distance/5;

            return result;
        }

        void ARSubsystemStateChanged(ARSystemStateChangedEventArgs evnt)
        {
            // An Unsupported state switches to the XR_Simple studio, deferred until after the
            // current update.
            if( evnt.state == ARSystemState.Unsupported)
                LanteTra.Application.ExecuteAfterUpdate(()=>{
                    environment.ChangeStudio("XR_Simple");
                    Metrics.LogEvent("photoStoudio", new MetricEventParam("XR", "not_Supported"));
                });
            
            else if (evnt.state > ARSystemState.CheckingAvailability && !studioPrepaired)
            {
                // Any state after CheckingAvailability marks the studio ready, and studioPrepaired
                // stops this from repeating. The check relies on the ordering of ARSystemState
                // values.
                PrepareComplited();  
                studioPrepaired = true;

                LanteTra.Application.ExecuteAfterUpdate(()=>{
                    Metrics.LogEvent("photoStoudio", new MetricEventParam("XR", "supported"));
                });
            }
		}

        bool studioPrepaired = false;
        
        public override void Update()
        {
            base.Update();

            // Only carPositioning has per-frame work.
            switch (state)
            {			
                case AR_Studio_State.carPositioning:
                    CarPlacing();
                break;
            }
        }
	    
		/// <summary>
		/// Static, so one list is reused by every raycast of every instance instead of being
		/// allocated each frame.
		/// </summary>
		static readonly List<ARRaycastHit> raycastHits = new List<ARRaycastHit>();

        ARPlane lastTrakablePlane = null;

        public override void Remove()
		{
            base.Remove();

            Debug.Log("Remove In #1");

            GameObject cameraObject =  environment.GetCamera().goCamera;
            // Unparented before the holder is destroyed, since destroying a GameObject also
            // destroys its children.
            cameraObject.transform.parent = null;

            Debug.Log("Remove In #2");

			// Unsubscribed before the subsystems stop, so later state changes do not reach this
			// removed studio.
			ARSubsystemManager.systemStateChanged -= ARSubsystemStateChanged;

			arPlaneManager.planeAdded -= ArPlaneManager_planeAdded;

            Debug.Log("Remove In #3");

            UnityEngine.Object.Destroy(arCameraBackground);
            UnityEngine.Object.Destroy(arCameraPoseDriver);

            UnityEngine.Object.Destroy(AR_SessionHolder);
            UnityEngine.Object.Destroy(AR_SessionOriginHolder);
            
            Debug.Log("Remove In #4");

            // Subsystems are stopped before they are destroyed.
            ARSubsystemManager.StopSubsystems();
            
            Debug.Log("Remove In #5");

            ARSubsystemManager.DestroySubsystems();

            Debug.Log("Remove In #6");

            environment.RemoveScene( true);
            
            Debug.Log("Remove In #7");
		}


        private void CarPlacing()
        {
            // Casts from the screen center against the inside of tracked planes, so the car
            // follows the center of the view.
            if( sessionOrigin.Raycast( new Vector3(Screen.width/2, Screen.height/2, 0), raycastHits, TrackableType.PlaneWithinBounds) )
            {   
                
                // Only the first hit is used.
                ARRaycastHit hit = raycastHits[0];
                lastTrakablePlane = arPlaneManager.TryGetPlane( hit.trackableId);

                activeCar.holderTransform.position = hit.pose.position;
                // The user's rotation about the vertical axis is applied on top of the plane's
                // pose rotation.
                activeCar.holderTransform.rotation = Quaternion.Euler(0, currentCarRotation*Mathf.Rad2Deg,0) * hit.pose.rotation ;
                
                activeCar.car.SetGroundLevel(hit.pose.position.y);

                // The global scale is fixed from the camera distance at the first successful hit
                // and is kept for later cars.
                if(!globalScaleSelected)
                {
                    globalScaleSelected = true;
                    globalScale = GetScale((environment.GetCamera().goCamera.transform.position - hit.pose.position).magnitude)*0.5f;
                }

                float scale = globalScale * currentCarScale;
                activeCar.holderTransform.localScale = new Vector3(scale,scale,scale);

                // The car is shown while the center ray hits a plane and hidden when it misses.
                if(!activeCar.carHolder.activeSelf)
                    activeCar.carHolder.SetActive(true);
            }
            else
            {
                if(activeCar.carHolder.activeSelf)
                    activeCar.carHolder.SetActive(false);
            }
        }

        public void ConfirmCarPlace()
        {   
            // Requires the positioning state and a visible car, which CarPlacing leaves visible
            // only after a hit.
            if( state != AR_Studio_State.carPositioning || ! activeCar.carHolder.activeSelf ) 
                return;

            state = AR_Studio_State.carPlaced;
            // Binding is skipped when no plane has been hit.
            if( lastTrakablePlane!=null)
                activeCar.BindToARPlane( lastTrakablePlane);

        }
        
        public bool carPositioningMissed
        {
            get
            {
                // True when there is no active car or the last raycast missed.
                return activeCar == null || !activeCar.carHolder.activeSelf;
            }
        }
    }
}

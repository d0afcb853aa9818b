/*
 * Runs a fallback photo studio that draws the device camera feed behind the 3D scene and lets
 * touch gestures move the car, rotate it and orbit the camera. The constructor first sets up the
 * acceleration curves and queues car creation. It then builds the toolkit and hooks its gesture
 * events, and last starts the webcam background. TransformController events drive the rest: a
 * single touch decides, from its distance to the car, whether drags move the car or the view, and
 * pinches zoom the SimpleAR controller. Remove undoes the background and restores the camera's
 * clear flags.
 */
using System;
using System.Collections.Generic;
using DB.Cars;
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using UnityEngine.Rendering;

namespace DB.Environments.PhotoStudio
{
    public class AR_Simple_Studio: Studio
    {
        XRSimpleToolkit xrToolkit;

        GameObject planeMarker;
		/// <summary>
		/// Live feed from the chosen device camera. It stays null when no camera exists;
		/// RemoveBackground tolerates this because it checks backgroundRenderBuffer first.
		/// </summary>
		WebCamTexture capturedCameraTexture;
		string[] cameraNames;

		Camera targetCamera;
		/// <summary>
		/// Clear flags saved before the background switches the camera to depth-only clearing, and
		/// restored in RemoveBackground.
		/// </summary>
		CameraClearFlags cameraLastFlags;

		CommandBuffer backgroundRenderBuffer;

		SimpleAR cameraController;
		TransformController transformController;

        public AR_Simple_Studio(StudioEnvironment environment) : base(environment)
        {
			BaseInit();

            CreateGUI();
            CreateCameraBackground();
        }

        void BaseInit()
        {
            
            // These curves turn gesture size or speed into a multiplier and are evaluated in
            // OnTranslate and OnScale. The strings are keyframe data read by
            // Common.CurveDeserealize.
            cameraRotationAcceleration = Common.CurveDeserealize("0.01:4.999998:25.7488:25.7488;1.208423:229.2572:487.924:487.924");
			cameraScaleAcceleration = Common.CurveDeserealize("0.02:0.0499878:0.3480753:0.3480753;0.086:1:1:1");
			carMoveAcceleration = Common.CurveDeserealize("0.346449:0.3459941:1.955925:1.955925;0.45:1.000015:0:0;0.85:0.9999793:0:0;1.312497:9.235383:18.9256:18.9256");

            // Deferred past the constructor because CreateCar passes targetCamera to CreateGismo,
            // and targetCamera is assigned only later, in CreateCameraBackground.
            LanteTra.Application.ExecuteAfterUpdate(()=>{
                Cars.Car currentCar = Car.selected.Clone(true);
                CreateCar(currentCar);
            });
        }

        void CreateCameraBackground()
		{
			targetCamera = environment.gui.camera3d.unityCamera;
			// Saved before the early return below, so RemoveBackground can restore it even when
			// there is no camera feed.
			cameraLastFlags = targetCamera.clearFlags;
            WebCamDevice[] devices = WebCamTexture.devices;

			if(devices.Length == 0)
				return;
			
            cameraNames = new string[devices.Length];

            // Starts at the first device, and the loop overrides it with the last rear-facing one.
            // With only front cameras, device 0 is used.
            int cameraIndex = 0;
			for(int i=0;i<devices.Length;i++)
            {
                cameraNames[i] = devices[i].name;
                if(!devices[i].isFrontFacing)
                    cameraIndex = i;
            }
            
			capturedCameraTexture = new WebCamTexture(cameraNames[cameraIndex], Screen.width, Screen.height, 30);
			capturedCameraTexture.Play();
            UpdateBackgroundRenderBuffer();
        }
        
		void UpdateBackgroundRenderBuffer()
		{
			// Releases any earlier buffer before building a new one.
			if(backgroundRenderBuffer != null)
				backgroundRenderBuffer.Release();

			backgroundRenderBuffer = new CommandBuffer();
            backgroundRenderBuffer.Blit(capturedCameraTexture, BuiltinRenderTextureType.CameraTarget); 

			// The same buffer is attached at both events, so the feed is drawn before opaque
			// geometry whether the camera renders forward or deferred.
			targetCamera.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, backgroundRenderBuffer);
			targetCamera.AddCommandBuffer(CameraEvent.BeforeGBuffer, backgroundRenderBuffer);

			// Only depth is cleared, so the color written by the blit stays as the backdrop.
			targetCamera.clearFlags = CameraClearFlags.Depth;
		}

		void RemoveBackground()
		{
			// The buffer exists only when a camera was found, so this check also guards the
			// texture calls.
			if(backgroundRenderBuffer != null)
			{
				targetCamera.RemoveCommandBuffer(CameraEvent.BeforeForwardOpaque, backgroundRenderBuffer);
				targetCamera.RemoveCommandBuffer(CameraEvent.BeforeGBuffer, backgroundRenderBuffer);

				capturedCameraTexture.Stop();
				UnityEngine.Object.Destroy(capturedCameraTexture);
			}

			targetCamera.clearFlags = cameraLastFlags;
		}
        
        void CreateGUI()
        {
            cameraController = new SimpleAR();
            // The environment now drives this controller, while OnTranslate and OnScale steer its
            // angle and zoom.
            environment.cameraController = cameraController;

            xrToolkit = new XRSimpleToolkit(this);
            SetToolkit(xrToolkit);

            transformController = xrToolkit.transformController;

			transformController.onControllStateChanged += OnControllStateChanged;
			transformController.onTranslate += OnTranslate;
			transformController.onScale += OnScale;

			// Marker shown while a single-finger gesture is active and hidden in every other
			// control state.
			planeMarker = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("misc/AR_PlaneMarker"), Vector3.zero, Quaternion.identity);
            planeMarker.SetActive(false);
        }

		void OnControllStateChanged(TransformController.ControlState state)
		{
			if(activeCar == null )
				return;

			    // A single touch near the car locks it for moving. Any other control state goes
			    // back to tool mode.
			    if(state == TransformController.ControlState.single_touch)
                {
					Vector2 touchPosition = transformController.lastFingerPosition;

                    Vector3 screenCarPostion = targetCamera.WorldToScreenPoint(activeCar.centerPosition);
                    // WorldToScreenPoint counts y from the bottom, so y is flipped to count from
                    // the top, matching the frame the touch position is compared in.
                    Vector2 realScreenCarPosition = new Vector2(screenCarPostion.x, LanteTra.UI.GUI.screenHeight-screenCarPostion.y);

                    Vector2 deltaTouch = touchPosition - realScreenCarPosition;

                    // Distance in screen heights. On a 1000-pixel-tall screen, a touch 120 pixels
                    // from the car gives 0.12, which is under the 0.15 limit, so the car locks.
                    float relativeTouchDistance = deltaTouch.magnitude/LanteTra.UI.GUI.screenHeight;

                    carLocked = relativeTouchDistance < 0.15f;

					SwitchToTranslate();
                }   
				else
					SwitchToTools();
		}

		void SwitchToTranslate()
		{
			planeMarker.SetActive(true);
        }

		void SwitchToTools()
		{
			planeMarker.SetActive(false);
		}

		AnimationCurve cameraRotationAcceleration;
        AnimationCurve carMoveAcceleration;
		AnimationCurve cameraScaleAcceleration;
		bool carLocked;

		void OnTranslate(Vector3 translate)
		{
            if(activeCar == null)
                return;   

			if(carLocked)
            {
                var position = activeCar.position;
                // The screen drag maps onto the ground plane: x stays x, screen y becomes negative
                // z, and the height is untouched.
                var translateVector = new Vector3(translate.x,0, -translate.y);
                // Drag speed (length per smoothed frame time) picks the multiplier from
                // carMoveAcceleration, so faster drags carry the car further.
                position += translateVector * carMoveAcceleration.Evaluate(translateVector.magnitude/Time.smoothDeltaTime);
                
                // Keeps the car within x from -8 to 8 and z from -1.5 to 4.5.
                if(position.x<-8)
                    position.x=-8;
                if(position.x>8)
                    position.x=8;
                
                if(position.z<-1.5)
                    position.z=-1.5f;
                if(position.z>4.5)
                    position.z=4.5f;
                
                activeCar.position = position;
            }
            else
            {
                // When the car is not locked, vertical drag tilts the camera and horizontal drag
                // yaws the car. Each is scaled by the rotation curve at its own speed.
                this.cameraController.ChangeAngle(translate.y * cameraRotationAcceleration.Evaluate(Mathf.Abs(translate.y/Time.smoothDeltaTime)) );
                
                activeCar.Rotate(new Vector3(0,-translate.x * cameraRotationAcceleration.Evaluate(Mathf.Abs(translate.x/Time.smoothDeltaTime))));
            }
        }

        void OnScale(float scale)
		{
			// The multiplier grows with how far the pinch factor is from 1.
			float acceleration = cameraScaleAcceleration.Evaluate(Mathf.Abs(1-scale));

            // Lerps from 1 (no change) toward 2 - scale. With scale 1.1 and acceleration 0.5, zoom
            // is multiplied by 0.95, moving the camera closer; SimpleAR clamps the result.
            this.cameraController.ChangeZoom(Mathf.Lerp(1,2-scale,acceleration));
		}
        
        public override void PrepareStudio()
        {
            base.PrepareStudio();
            LoadScene();
        }

        /// <summary>
        /// Installs the studio_AR bundle as the environment scene when the load callback fires.
        /// </summary>
        void LoadScene()
        {
            BundleManager.LoadBundle("location/studio_ar", "studio_AR", (BundleDescriptor bandle)=>{
                environment.SetScene( bandle);
            },false);
        }

        public override Texture2D MakeScreenshot()
        {
            // Hides the plane marker so it does not appear in the captured image.
            planeMarker.SetActive(false);
            return base.MakeScreenshot();
        }

		private void CreateCar(Car car)
		{
            var bindCar = AddCar(car);


            // CreateGismo takes targetCamera, which is why car creation waits until the camera
            // background has been set up.
            bindCar.CreateGismo(targetCamera);

			SetActiveCar(bindCar);
		}

		public override void Remove()
		{
            // Base removal tears down the toolkit and car bindings first. Then the camera
            // background and clear flags are restored and the scene is dropped.
            base.Remove();

			RemoveBackground();
            environment.RemoveScene(true);
		}
	}
}

/*
 * Base for the photo studios. It holds the environment, the bound cars, the active car and the
 * toolkit, and raises events when cars are bound, activated or removed. Create picks the concrete
 * studio by name. Subclasses call SetToolkit, AddCar and SetActiveCar, then PrepareComplited once
 * ready. Update forwards to every binding, MakeScreenshot captures the camera image and shares it
 * as a PNG, and Remove tears down the toolkit and then every binding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DB.Cars;
using DB.GUI.CarSelector;
using DB.Physic;
using DB.Physic.Car;
using LanteTra;
using LanteTra.Preferences;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public abstract class Studio
    {
        public readonly StudioEnvironment environment;
        public event Action onStudioReady; 
        public List<StudioCarBinding> bindedCars {get; private set;}
        public event Action<StudioCarBinding> onCarBinded;
        public event Action<StudioCarBinding> onActiveCarChanged;
        public event Action<StudioCarBinding> onCarRemoved;
        public StudioCarBinding activeCar {get; private set;}
        public StudioToolkit toolkit {get; private set;}

        protected Studio(StudioEnvironment environment)
        {
            this.environment = environment;
            bindedCars = new List<StudioCarBinding>(10);
        }
        
        public virtual void PrepareStudio()
        {}
        
        protected void PrepareComplited()
        {
            if(onStudioReady!=null)
                onStudioReady();
        }
        
        public static Studio Create(string name, StudioEnvironment environment)
        {
            switch(name)
            {
                case "AR":
					// AR falls back to the simple studio when the device already reports AR as
					// unsupported. Any unknown name throws.
					if(UnityEngine.XR.ARFoundation.ARSubsystemManager.systemState == UnityEngine.XR.ARFoundation.ARSystemState.Unsupported)
						return new AR_Simple_Studio(environment);

                    return new AR_Studio(environment);
				case "XR_Simple":
					return new AR_Simple_Studio(environment);
                case "Garage": return new GarageScene( environment);
                case "Port": return new PortScene( environment);
            }

            throw new System.Exception("StudioNotFound: "+name);
        }

        public bool EscapeAction()
        {
            return toolkit.EscapeAction();
        }
        
        protected void SetToolkit(StudioToolkit toolkit)
        {
            this.toolkit = toolkit;
            // Also installs the toolkit in the studio GUI, so the environment's studioGUI must
            // already exist.
            environment.studioGUI.SetToolkit(this.toolkit);
        }

        public virtual Texture2D MakeScreenshot()
        {
            MainGameCamera mainCamera = environment.GetCamera();

            // Rendering is paused for the capture and resumed below.
            RenderTexture screenshotTexture = mainCamera.CaptureScreenAndStopRendering();
            // ReadPixels reads from RenderTexture.active, so the capture is made active here and
            // the previous target is restored afterwards.
            var currentRenderTexture = RenderTexture.active;
            RenderTexture.active = screenshotTexture;
            
            Texture2D screenshotTexture2D = new Texture2D(screenshotTexture.width, screenshotTexture.height, TextureFormat.ARGB32, false);
            screenshotTexture2D.ReadPixels( new UnityEngine.Rect(0,0, screenshotTexture2D.width, screenshotTexture2D.height), 0, 0, false);
            screenshotTexture2D.Apply();

            SharePicture(screenshotTexture2D);

            RenderTexture.active = currentRenderTexture;
            UnityEngine.Object.Destroy(screenshotTexture2D);

            mainCamera.ContinueRendering();

            return screenshotTexture2D;
        }
        
        void SharePicture(Texture2D texture)
        {
            AndroidShare_PremissionGranted( texture);
        }

        void AndroidShare_PremissionGranted( Texture2D texture)
        {
            // Save the screenshot at the cache directory
            string filePath = Path.Combine(UnityEngine.Application.temporaryCachePath, "shareImage.png");
            // An earlier share image at the same path is replaced.
            if(File.Exists(filePath))
                File.Delete(filePath);
            
            File.WriteAllBytes(filePath, texture.EncodeToPNG());
            
            // Create the ShareSheet

            new NativeShare()
                .AddFile(filePath, null)
                .SetSubject(Localization.GetString("sharePhoto.subject"))
                .SetText(Localization.GetString("sharePhoto.text")+"\nhttps://store.example/apps/details?id=com.example.racinggame&referrer=utm_source%3Dviral%26utm_medium%3Dphoto")
                .Share();
            
            // Logged after the update, with the studio's ToString as the value.
            LanteTra.Application.ExecuteAfterUpdate(()=>{
                Metrics.LogEvent("photoStoudio", new MetricEventParam("Share", ToString()));
            });
        }

        public virtual void Update() 
        {
            foreach(StudioCarBinding binding in bindedCars)
                binding.Update();
        }

        public virtual void PlaceNewCar(Car car)
        {}

        public StudioCarBinding AddCar(Car car)
        {
            StudioCarBinding cm = new StudioCarBinding(car);
            
            bindedCars.Add(cm);
            
            // Physics is registered before the model is built. The car starts at the origin, and
            // onCarBinded fires last.
            environment.RegisterCar(car);
            
            car.LoadThumbPicture();
            car.SetPosition(Vector3.zero);
            car.InitEffectSystem();
            car.InitModel(true, false, Car.LoadingType.oneMoment);

            if(onCarBinded!=null)
                onCarBinded(cm);
            
            return cm;
        }
        
		public virtual void SetActiveCar(StudioCarBinding activeBinding)
        {
            // The previous car is deactivated first. Passing null clears the active car and still
            // raises onActiveCarChanged.
            if(activeCar!=null)
                activeCar.SetActive(false);

            activeCar = activeBinding;


            if( activeCar != null)
                activeCar.SetActive(true);

            if(onActiveCarChanged!=null)
                onActiveCarChanged( activeCar);
        }

        public virtual void RepositionCar(StudioCarBinding activeCar)
        {
            SetActiveCar(activeCar);
        }

        public virtual void RemoveCar(StudioCarBinding binding)
        {            
            // Listeners receive onCarRemoved before the active car is cleared and before the
            // binding itself is removed.
            bindedCars.Remove(binding);

            if(onCarRemoved != null)
                onCarRemoved(binding);

            if( binding == activeCar)
                SetActiveCar(null);

            binding.Remove();
        }
        
        public virtual void Remove()
        {
            if( toolkit != null)
                toolkit.Remove();

            foreach(StudioCarBinding binding in bindedCars)
                binding.Remove();
        }
    }
}

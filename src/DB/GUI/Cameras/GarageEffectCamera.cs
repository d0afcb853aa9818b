/*
 * Garage camera that renders the scene into an off-screen texture and finishes each frame with a
 * lens bloom pass. Two child cameras follow the main one. The gather camera draws nothing, but
 * through Garage_Gather_Effect it calls FinalGather after it renders. The disabled effect camera
 * is rendered by hand inside FinalGather into the small bloom texture. Render textures are created
 * on construction and on Activate and destroyed on Deactivate, and CaptureScreenAndStopRendering
 * redirects the final output into the main texture until ContinueRendering restores on-screen
 * output.
 */
using System;
using DB.Features;
// using DB.Settings; (no such namespace in this version)
using LanteTra.Images.Filter;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Cameras
{
    public class GarageEffectCamera : MainGameCamera
    {
        private Garage_Gather_Effect dofEffect;

        private RenderTexture mainTarget;
        private RenderTexture blumTexture;
        private Texture2D dirtTexture;

        private Camera gatherCamera;
        private Camera effectCamera;

        private bool texturesInited;

        // in correct way we need use command buffers
        private RenderTexture gatherTarget;

        public bool blumEnabled;

        public GarageEffectCamera()
        {
            unityCamera.farClipPlane = 610f;
            // initialize gather camera
            GameObject gameObject2 = new GameObject("gatherCamera");
            gameObject2.transform.parent = this.goCamera.transform;
            gameObject2.transform.localPosition = Vector3.zero;
            gameObject2.transform.localRotation = Quaternion.identity;
            dofEffect = gameObject2.AddComponent<Garage_Gather_Effect>();
            dofEffect.garageCamera = this;

            this.gatherCamera = (Camera)gameObject2.AddComponent(typeof(Camera));
            // An empty culling mask and no clear keep this camera from drawing or erasing
            // anything; it is there so OnPostRender on its component fires each frame.
            this.gatherCamera.cullingMask = 0;
            this.gatherCamera.clearFlags = CameraClearFlags.Nothing;
            this.gatherCamera.nearClipPlane = 0.05f;
            this.gatherCamera.eventMask = 0;


            // initialize effect camera
            gameObject2 = new GameObject("effectCamera");
            gameObject2.transform.parent = this.goCamera.transform;
            gameObject2.transform.localPosition = Vector3.zero;
            gameObject2.transform.localRotation = Quaternion.identity;
            effectCamera = (Camera)gameObject2.AddComponent(typeof(Camera));
            effectCamera.cullingMask = 0;
            effectCamera.clearFlags = CameraClearFlags.Nothing;
            effectCamera.nearClipPlane = 0.05f;
            // Disabled so Unity never renders it on its own; FinalGather configures and renders it
            // only when bloom is on.
            effectCamera.enabled = false;
            effectCamera.eventMask = 0;
            this.blumEnabled = true;
            gameObject2.AddComponent<FlareLayer>();

            // initialize textures
            this.InitTextures();
            this.dirtTexture = Resources.Load<Texture2D>("lensDirt");
        }

        public override void Activate()
        {
            base.Activate();
            if (!this.texturesInited)
            {
                this.InitTextures();
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // release texture
            RelieasTexture();
        }

        private void InitTextures()
        {
            // Example: on a 1280x720 screen the main target gets 2x MSAA and a 320x180 bloom
            // texture; at 1920x1080 there is no MSAA and the bloom texture is 240x135.
            this.mainTarget = new RenderTexture(Screen.width, Screen.height, 24);
            this.mainTarget.name = "cameraTarget";

            if (mainTarget.width < 1400)
            {
                mainTarget.antiAliasing = 2;
                blumTexture = new RenderTexture(Screen.width >> 2, Screen.height >> 2, 0, RenderTextureFormat.ARGB32);
            }
            else
            {
                blumTexture = new RenderTexture(Screen.width >> 3, Screen.height >> 3, 0, RenderTextureFormat.ARGB32);
            }

            this.blumTexture.name = "blum texture";
            // From here on, the main camera draws into the texture instead of the screen, which is
            // why FinalGather copies it out.
            this.unityCamera.targetTexture = this.mainTarget;
            this.texturesInited = true;
        }

        private void RelieasTexture()
        {
            this.unityCamera.targetTexture = null;
            UnityEngine.Object.Destroy(this.mainTarget);
            UnityEngine.Object.Destroy(this.blumTexture);
            this.texturesInited = false;
        }

        /// <summary>
        /// Both automatic cameras are disabled and each is rendered once by hand. Setting
        /// gatherTarget to mainTarget first makes the gather camera's FinalGather apply bloom in
        /// place, so the returned texture holds the finished frame.
        /// </summary>
        public override RenderTexture CaptureScreenAndStopRendering(int downScale = 0)
        {
            this.unityCamera.enabled = false;
            this.gatherCamera.enabled = false;
            this.gatherTarget = this.mainTarget;

            this.unityCamera.Render();

            // выполняем рендер gather эффекта
            this.gatherCamera.Render();

            return this.mainTarget;
        }

        public override void ContinueRendering()
        {
            base.ContinueRendering();
            // отрисовку камер возобновляем.
            this.unityCamera.enabled = true;
            this.gatherCamera.enabled = true;
            // Null again, so FinalGather goes back to blitting the main texture to the screen each
            // frame.
            this.gatherTarget = null;
        }

        public void FinalGather()
        {
            // copy для косвенной апелляции к source render target
            if (this.mainTarget != this.gatherTarget)
            {
                // In normal rendering gatherTarget is null, and a Blit to null writes to the
                // screen.
                Graphics.Blit(this.mainTarget, this.gatherTarget);
            }
            // далее выполняем все постэффекты
            if (this.blumEnabled)
            {
                this.effectCamera.targetTexture = this.blumTexture;
                // The effect camera renders only the layers in this mask, onto a transparent black
                // background, so the bloom source holds just those objects.
                this.effectCamera.cullingMask = 32768;
                this.effectCamera.clearFlags = CameraClearFlags.Color;
                this.effectCamera.backgroundColor = new Color(0, 0, 0, 0);
                this.effectCamera.Render();
                LensBloom.Applay(this.dirtTexture, this.blumTexture, this.gatherTarget);
            }
        }

        public override void Update()
        {
            base.Update();
        }
    }

    [ExecuteInEditMode]
    public class Garage_Gather_Effect : MonoBehaviour
    {
        public GarageEffectCamera garageCamera;

        public Camera mainCamera;

        // Called after a camera completes rendering the scene.
        public void OnPostRender()
        {
            // Runs after the gather camera renders, and depends on garageCamera having been
            // assigned right after the component was added.
            garageCamera.FinalGather();
        }
    }
}

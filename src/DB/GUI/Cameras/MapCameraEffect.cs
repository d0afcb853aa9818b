/*
 * Renders the game camera into an off-screen texture, then copies it out and adds a blurred bloom
 * layer drawn from objects on layer 15. Two child cameras do the post work. The gather camera
 * culls nothing and only provides an OnPostRender hook, through CitiMap_Gather_Effect, that calls
 * FinalGather. The disabled effect camera is rendered by hand into a half-size bloom texture.
 * CaptureScreenAndStopRendering and ContinueRendering form a counted pair that freezes rendering
 * and hands out the finished frame, and Activate and Deactivate create and destroy the textures.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Cameras
{
    /// <summary>
    /// Камера, которая фильтрует входящую картинку.
    /// 1. Размывает фокус
    /// 2. Подсвечивает блики на машине
    /// 
    /// конкретно тут:
    /// 1. Блики
    /// </summary>
    public class MapCameraEffect : MainGameCamera
    {
        private CitiMap_Gather_Effect dofEffect;
        /// <summary>
        /// Основная текстура, над которой все проиходит
        /// </summary>
        private RenderTexture mainTarget;
        private RenderTexture blumTexture;

        private Camera gatherCamera;
        private Camera effectCamera;
        private Material bloomBlurPass;
        private bool           texturesInited;

        /// <summary>
        /// Текстура накопления
        /// </summary>
        private RenderTexture gatherTarget;

        #region life cycle

        public MapCameraEffect()
        {
            unityCamera.farClipPlane = 610f;

            //создаем накопление
            GameObject go = new GameObject("gatherCamera");            
            go.transform.parent = goCamera.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            // The component calls back into this object from OnPostRender.
            dofEffect = go.AddComponent<CitiMap_Gather_Effect>();
            dofEffect.cityMapCamera = this;

            gatherCamera = (Camera)go.AddComponent(typeof(Camera));
            // Culling nothing and not clearing, this camera draws no pixels of its own; it exists
            // so its OnPostRender runs FinalGather after it renders.
            gatherCamera.cullingMask = 0;
            gatherCamera.clearFlags = CameraClearFlags.Nothing;
            gatherCamera.nearClipPlane = 0.05f;
            gatherCamera.eventMask = 0;
              /*Камера для блума*/
            go = new GameObject("effectCamera");
            go.transform.parent = goCamera.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            effectCamera = (Camera)go.AddComponent(typeof(Camera));
            effectCamera.cullingMask = 0;
            effectCamera.clearFlags = CameraClearFlags.Nothing;
            effectCamera.nearClipPlane = 0.05f;
            // Kept disabled so it renders only when FinalGather calls Render on it.
            effectCamera.enabled = false;
            effectCamera.eventMask = 0;
            

            go.AddComponent<FlareLayer>();
            /*Рисуем текстурки*/
            InitTextures();

            bloomBlurPass = new Material( Shader.Find("DB/CityMap/bloomBlur"));
            // The steps are one texel of the bloom texture, e.g. 1/960 for a 960-wide texture, and
            // are set only here.
            bloomBlurPass.SetFloat("_uStep", 1.0f / blumTexture.width);
            bloomBlurPass.SetFloat("_vStep", 1.0f / blumTexture.height);

            // Clearing to black means only layer-15 objects light the bloom.
            effectCamera.clearFlags = CameraClearFlags.SolidColor;
            effectCamera.backgroundColor = Color.black;
        }


        /// <summary>
        /// The constructor already creates the textures, so the first Activate does not create them
        /// again.
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            //если текстурки не заципались, цепляем
            if (!texturesInited)
                InitTextures();
        }

        public override void Deactivate()
        {
            base.Deactivate();
            //удаляем текстурки
            RelieasTexture();

        }


        /// <summary>
        /// Инитим текстурки (игры и блума)
        /// </summary>
        void InitTextures()
        {
            // Full-screen colour target with a 24-bit depth buffer; the main camera draws here
            // instead of to the screen.
            mainTarget  = new RenderTexture(Screen.width, Screen.height, 24);
            mainTarget.name = "cameraTarget";
            unityCamera.targetTexture = mainTarget;

            // Shifting by one halves each side, so a 1920×1080 screen gives a 960×540 bloom
            // texture.
            blumTexture = new RenderTexture(Screen.width >> 1, Screen.height >> 1, 0, RenderTextureFormat.ARGB32);            
            blumTexture.filterMode = FilterMode.Bilinear;

            texturesInited = true;
            Debug.Log("Инициализируем текстурки");
        }

        void RelieasTexture()
        {
            Debug.Log("релизим текстурки");
            // The camera is detached first so it no longer targets the texture destroyed next.
            unityCamera.targetTexture = null;
            Object.Destroy( mainTarget);
            Object.Destroy(blumTexture);
            
            texturesInited = false;
        }

        #endregion

        #region main API

        public override RenderTexture CaptureScreenAndStopRendering(int downScale = 0)
        {
            // A nested capture returns the frame already rendered without rendering again.
            if (captureScreenDeep != 0)
                return mainTarget;

            captureScreenDeep++;
            //выключаем все рендеры
            unityCamera.enabled = false;
            gatherCamera.enabled = false;

            //подсовываем камере текстуру накопления
            gatherTarget = mainTarget;
            // With gatherTarget equal to mainTarget, FinalGather skips the copy and blends the
            // bloom into mainTarget itself; gatherCamera.Render triggers it through OnPostRender,
            // and disabled cameras keep the frame frozen.
            unityCamera.Render();
            gatherCamera.Render();

            return mainTarget;
        }

        public override void ContinueRendering()
        {
            // Only the call that brings the count back to 0 resumes rendering.
            captureScreenDeep--;
            if (captureScreenDeep != 0) return;
            base.ContinueRendering();

            //включаем эффект накопления
            unityCamera.enabled = true;
            // With gatherTarget cleared below, FinalGather blits mainTarget to a null destination,
            // which in Unity means the screen.
            gatherCamera.enabled = true;

            //выключаем накопление
            gatherTarget = null;

        }

        /// <summary>
        /// Called from the gather camera's OnPostRender; it copies the rendered frame to
        /// gatherTarget, then draws, blurs and adds the bloom on top.
        /// </summary>
        public void FinalGather()
        {
            //если не творим банальное копирование текстур, то копируем текстуру
            if (mainTarget != gatherTarget)
                Graphics.Blit(mainTarget, gatherTarget);



            /*Рисуем финальный эффект. - Эффект Блума*/

            /*Рисуем слой, в котором засвечиваем мигалку полицейской машинке в DOF'ы*/
            effectCamera.targetTexture = blumTexture;
            effectCamera.cullingMask   = (1<<15);
            effectCamera.Render();
            /*Блурим его*/
            RenderTexture tmp = RenderTexture.GetTemporary(blumTexture.width, blumTexture.height);
            tmp.filterMode = FilterMode.Bilinear;
            bloomBlurPass.SetTexture("_blendText",blumTexture);

            // Each of the four rounds blurs into tmp with pass 0 and back into the bloom texture
            // with pass 1; the source is passed as _blendText because Blit gets a null source.
            for (int i = 0; i < 4; ++i)
            {
            Graphics.Blit(null, tmp, bloomBlurPass, 0);
            bloomBlurPass.SetTexture("_blendText", tmp);
            Graphics.Blit(null, blumTexture, bloomBlurPass, 1);
            bloomBlurPass.SetTexture("_blendText", blumTexture);
            }
            RenderTexture.ReleaseTemporary(tmp);
            /*Аддитивно бленидм на получившуюся с рендера картинку*/
            LanteTra.Images.Filter.AdditiveBlend.Applay(blumTexture, gatherTarget);
        }
        #endregion

        #region Unity callbacks

        public override void Update()
        {


            base.Update();
        }

        #endregion

    }


    public class CitiMap_Gather_Effect:MonoBehaviour
    {
        public MapCameraEffect cityMapCamera;

        public Camera mainCamera;

        /// <summary>
        /// Runs after the gather camera renders, which is when the main frame is ready to
        /// post-process.
        /// </summary>
        public void OnPostRender()
        {
            cityMapCamera.FinalGather();
        }
    }
}

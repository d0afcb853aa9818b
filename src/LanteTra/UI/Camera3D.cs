using UnityEngine;

namespace LanteTra.UI {
    /// <summary>
    /// A perspective scene camera on a GameObject of its own. It can freeze its picture: capture
    /// one frame into a texture and stop rendering (a window shows the frozen scene behind it
    /// without the cost of drawing it), until ContinueRendering.
    /// </summary>
    public class Camera3D {
        public readonly GameObject goCamera;
        public readonly Camera unityCamera;
        protected RenderTexture capturedTexture;
        bool _removed;

        public Camera3D(string name) {
            goCamera = new GameObject(name);
            unityCamera = goCamera.AddComponent<Camera>();
            unityCamera.orthographic = false;
            unityCamera.fieldOfView = 60f;
            unityCamera.nearClipPlane = 0.05f;
            unityCamera.farClipPlane = 1000f;
            unityCamera.depth = 0;
            focusDistance = 2f;
        }

        public bool removed {
            get { return _removed; }
        }

        public Vector3 position {
            get { return goCamera.transform.position; }
            set { goCamera.transform.position = value; }
        }

        public Quaternion rotation {
            get { return goCamera.transform.rotation; }
            set { goCamera.transform.rotation = value; }
        }

        public Vector3 forward {
            get { return goCamera.transform.forward; }
        }

        public Vector3 right {
            get { return goCamera.transform.right; }
        }

        public Vector3 up {
            get { return goCamera.transform.up; }
        }

        public float fieldOfView {
            get { return unityCamera.fieldOfView; }
            set { unityCamera.fieldOfView = value; }
        }

        /// <summary>Distance to what is in focus, for depth-of-field effects.</summary>
        public float focusDistance { get; set; }

        /// <summary>
        /// Renders one frame into a texture (the screen size divided by 2^downScale) and stops
        /// rendering. A second call while stopped returns the same texture.
        /// </summary>
        public virtual RenderTexture CaptureScreenAndStopRendering(int downScale = 0) {
            if (capturedTexture != null && !unityCamera.enabled) return capturedTexture;

            int w = Mathf.Max(1, UnityEngine.Screen.width >> downScale);
            int h = Mathf.Max(1, UnityEngine.Screen.height >> downScale);
            capturedTexture = new RenderTexture(w, h, 24);
            capturedTexture.name = goCamera.name + ".capture";

            RenderTexture target = unityCamera.targetTexture;
            unityCamera.targetTexture = capturedTexture;
            unityCamera.Render();
            unityCamera.targetTexture = target;
            unityCamera.enabled = false;
            return capturedTexture;
        }

        /// <summary>Renders again and frees the captured texture.</summary>
        public virtual void ContinueRendering() {
            unityCamera.enabled = true;
            if (capturedTexture != null) {
                Object.Destroy(capturedTexture);
                capturedTexture = null;
            }
        }

        public virtual void Activate() {
            goCamera.SetActive(true);
        }

        public virtual void Deactivate() {
            goCamera.SetActive(false);
        }

        public virtual void Update() {
        }

        public virtual void Remove() {
            if (_removed) return;
            _removed = true;
            if (capturedTexture != null) {
                Object.Destroy(capturedTexture);
                capturedTexture = null;
            }
            Object.Destroy(goCamera);
        }
    }
}

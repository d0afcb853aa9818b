using UnityEngine;

namespace LanteTra.UI {
    /// <summary>
    /// Base of the camera behaviours (garage orbit, race follow, map, studio...): the environment
    /// binds the one it uses to its MainGameCamera and, while it is active, calls Update each
    /// frame; derived classes move the camera in Update after base.Update has applied the field
    /// of view.
    /// </summary>
    public class CameraController {
        protected MainGameCamera _camera;
        protected float _fov = 60f;
        bool _enabled;

        public CameraController() {
        }

        public MainGameCamera camera {
            get { return _camera; }
            set {
                _camera = value;
                ApplyFov();
            }
        }

        /// <summary>Vertical field of view in degrees, applied to the bound camera.</summary>
        public float fov {
            get { return _fov; }
            set {
                _fov = value;
                ApplyFov();
            }
        }

        public bool enabled {
            get { return _enabled; }
        }

        public virtual void SetActive(bool active) {
            _enabled = active;
            if (active) ApplyFov();
        }

        public virtual void Update() {
            ApplyFov();
        }

        void ApplyFov() {
            if (_camera != null && !_camera.removed) _camera.unityCamera.fieldOfView = _fov;
        }
    }
}

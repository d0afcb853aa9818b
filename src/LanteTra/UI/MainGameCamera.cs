using UnityEngine;

namespace LanteTra.UI {
    /// <summary>
    /// The 3D camera of an environment (garage, map, race). The environment creates it with its
    /// first camera controller, which then moves it each frame; Activate/Deactivate follow the
    /// environment's. active is the camera of the environment activated last.
    /// </summary>
    public class MainGameCamera : Camera3D {
        public static MainGameCamera active { get; private set; }

        /// <summary>How many captures are open; derived cameras count nested captures with it.</summary>
        public int captureScreenDeep { get; set; }

        public MainGameCamera() : base("MainGameCamera") {
            if (active == null) active = this;
        }

        public override void Activate() {
            base.Activate();
            active = this;
        }

        public override void Deactivate() {
            base.Deactivate();
            if (active == this) active = null;
        }

        public override void Remove() {
            base.Remove();
            if (active == this) active = null;
        }
    }
}

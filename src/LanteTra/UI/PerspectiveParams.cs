using UnityEngine;

namespace LanteTra.UI {
    /// <summary>
    /// A 2D element shown turned in 3D: turned by angle (radians; x turns about the vertical axis,
    /// y about the horizontal one) around pivot (screen pixels), scaled by scale, with perspective
    /// strength zFactor (0: no perspective, 1: the eye one screen height away).
    /// </summary>
    public struct PerspectiveParams {
        public Vector2 pivot;
        public Vector2 angle;
        public float zFactor;
        public float scale;

        public PerspectiveParams(Vector2 position, Vector2 angle) : this(position, angle, 1f, 1f) {
        }

        /// <param name="position">the pivot</param>
        /// <param name="kAngle">the perspective strength (zFactor)</param>
        /// <param name="kShift">the scale</param>
        public PerspectiveParams(Vector2 position, Vector2 angle, float kAngle, float kShift) {
            this.pivot = position;
            this.angle = angle;
            this.zFactor = kAngle;
            this.scale = kShift;
        }

        /// <summary>No turn, no scale.</summary>
        public static PerspectiveParams identity {
            get { return new PerspectiveParams(Vector2.zero, Vector2.zero, 1f, 1f); }
        }

        /// <summary>
        /// The same turn taken part way: factor 0 is identity, 1 the whole turn and scale (used to
        /// ease a turn in and out).
        /// </summary>
        public static PerspectiveParams operator *(PerspectiveParams p, float factor) {
            return new PerspectiveParams(p.pivot, p.angle * factor, p.zFactor, 1f + (p.scale - 1f) * factor);
        }

        /// <summary>Where a screen point of the flat element is seen once turned.</summary>
        public Vector2 Apply(Vector2 point) {
            Vector2 d = (point - pivot) * scale;
            float cx = Mathf.Cos(angle.x), sx = Mathf.Sin(angle.x);
            float cy = Mathf.Cos(angle.y), sy = Mathf.Sin(angle.y);

            // Turn about the vertical axis, then about the horizontal one.
            float x = d.x * cx;
            float z = d.x * sx;
            float y = d.y * cy - z * sy;
            z = d.y * sy + z * cy;

            float eye = UnityEngine.Screen.height > 0 ? UnityEngine.Screen.height : 1f;
            float k = 1f + z * zFactor / eye;
            if (k < 0.01f) k = 0.01f;
            return pivot + new Vector2(x, y) / k;
        }
    }
}

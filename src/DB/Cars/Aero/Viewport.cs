/*
 * Describes a screen rectangle given as 0..1 edges and converts it to -1..1 space, where width and
 * height are twice the edge spans and the pivot is the left/top edge mapped by x*2-1. For example,
 * left 0.25 and right 0.75 give width 1 and pivot_X -0.5. The static flag set by Prepare decides
 * whether vertical edges are mirrored, so Prepare must run before any Viewport is constructed.
 */
using UnityEngine;
namespace DB.Cars.Aero
{
    public struct Viewport
    {
        /// <summary>
        /// Read by every constructor call; changing it later does not alter viewports already
        /// built.
        /// </summary>
        public static bool needInvertV;
        public readonly float left;
        public readonly float right;
        public readonly float top;
        public readonly float bottom;
        public readonly float height;
        public readonly float width;
        public readonly float pivot_X;
        public readonly float pivot_Y;
        public readonly float aspectRatio;
        public readonly Vector2 projectionAxis;
        public readonly Vector2 baseFlip;
        public readonly bool flipRotation;
        public Viewport(float left, float top, float right, float bottom, Vector2 baseFlip, bool flipRotation, Vector2 projectionAxis)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
            this.projectionAxis = projectionAxis;
            this.baseFlip = baseFlip;
            if (needInvertV)
            {
                // Mirrors the vertical edges and inverts flipRotation. For example, top 0.2 and
                // bottom 0.8 become 0.8 and 0.2, so height turns negative (-1.2).
                this.top = 1 - this.top;
                this.bottom = 1 - this.bottom;
                this.flipRotation = !flipRotation;
            }
            else
                this.flipRotation = flipRotation;

            width = (this.right - this.left) * 2;
            height = (this.bottom - this.top) * 2;
            pivot_X = this.left * 2 - 1;
            pivot_Y = this.top * 2 - 1;
            aspectRatio = height / width;

            // The absolute value keeps the ratio positive when a mirrored viewport gives a
            // negative height.
            if (aspectRatio < 0)
                aspectRatio = -aspectRatio;

            this.projectionAxis.y /= aspectRatio;
        }

        public static void Prepare()
        {
            switch (SystemInfo.graphicsDeviceType)
            {
                case UnityEngine.Rendering.GraphicsDeviceType.Direct3D11:
                case UnityEngine.Rendering.GraphicsDeviceType.Direct3D12:
                case UnityEngine.Rendering.GraphicsDeviceType.Direct3D9:
                case UnityEngine.Rendering.GraphicsDeviceType.Metal:
                    needInvertV = true;
                    break;
                default:
                    needInvertV = false;
                    break;
            }
        }
    }

}

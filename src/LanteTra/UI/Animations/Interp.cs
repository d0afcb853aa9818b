/*
 * Linear interpolation shared by the key frames; the vector and colour overloads apply the float
 * version to each component, so every channel moves on its own, alpha included.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
    /// <summary>Unclamped linear interpolation for the key frames (curves may overshoot 0..1).</summary>
    static class Interp
    {
        public static float Lerp(float from, float to, float t)
        {
            // With from 2, to 10, t 0.25: 2 + 8 × 0.25 = 4; t above 1 goes past to.
            return from + (to - from) * t;
        }

        public static Vector2 Lerp(Vector2 from, Vector2 to, float t)
        {
            return new Vector2(Interp.Lerp(from.x, to.x, t), Interp.Lerp(from.y, to.y, t));
        }

        public static UnityEngine.Color Lerp(UnityEngine.Color from, UnityEngine.Color to, float t)
        {
            return new UnityEngine.Color(Interp.Lerp(from.r, to.r, t), Interp.Lerp(from.g, to.g, t), Interp.Lerp(from.b, to.b, t), Interp.Lerp(from.a, to.a, t));
        }
    }
}

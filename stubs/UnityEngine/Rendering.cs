// Stand-in for Unity's UnityEngine.Rendering types: enums, CommandBuffer (records commands), SphericalHarmonicsL2 (real coefficients).
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        BeforeDepthTexture = 0, AfterDepthTexture = 1, BeforeDepthNormalsTexture = 2, AfterDepthNormalsTexture = 3, BeforeGBuffer = 4, AfterGBuffer = 5,
        BeforeLighting = 6, AfterLighting = 7, BeforeFinalPass = 8, AfterFinalPass = 9, BeforeForwardOpaque = 10, AfterForwardOpaque = 11,
        BeforeImageEffectsOpaque = 12, AfterImageEffectsOpaque = 13, BeforeSkybox = 14, AfterSkybox = 15, BeforeForwardAlpha = 16, AfterForwardAlpha = 17,
        BeforeImageEffects = 18, AfterImageEffects = 19, AfterEverything = 20, BeforeReflections = 21, AfterReflections = 22
    }
    public enum GraphicsDeviceType
    {
        Direct3D9 = 1, Direct3D11 = 2, PlayStation3 = 3, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, PlayStation4 = 13, XboxOne = 14,
        Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21, Switch = 22, XboxOneD3D12 = 23
    }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum BuiltinRenderTextureType
    {
        PropertyName = -4, BufferPtr = -3, RenderTexture = -2, BindableTexture = -1, None = 0, CurrentActive = 1, CameraTarget = 2,
        Depth = 3, DepthNormals = 4, ResolvedDepth = 5, PrepassNormalsSpec = 7, PrepassLight = 8, PrepassLightSpec = 9,
        GBuffer0 = 10, GBuffer1 = 11, GBuffer2 = 12, GBuffer3 = 13, Reflections = 14, MotionVectors = 15
    }

    public struct RenderTargetIdentifier
    {
        internal BuiltinRenderTextureType m_Type;
        internal int m_NameID;
        internal Texture m_Texture;
        public RenderTargetIdentifier(BuiltinRenderTextureType type) { m_Type = type; m_NameID = -1; m_Texture = null; }
        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
        public override string ToString() { return m_Texture != null ? m_Texture.name : m_Type.ToString(); }
    }

    /// <summary>Records the commands it is given (nothing executes them: there is no GPU).</summary>
    public class CommandBuffer : IDisposable
    {
        internal readonly List<string> m_Commands = new List<string>();

        public void Blit(Texture source, RenderTargetIdentifier dest) { m_Commands.Add("Blit " + (source != null ? source.name : "null") + " -> " + dest); }
        public void Release() { m_Commands.Clear(); }
        public void Dispose() { Release(); }
    }

    /// <summary>Third-order spherical harmonics, 9 coefficients for each of r, g, b.</summary>
    public struct SphericalHarmonicsL2 : IEquatable<SphericalHarmonicsL2>
    {
        float[] m_C;

        /// <summary>
        /// Unity's struct keeps its 27 coefficients as inline fields, so every copy is independent;
        /// here the array is a reference, and copies taken after it exists share it, so a change
        /// made through one would show in the other.
        /// </summary>
        float[] C { get { return m_C ?? (m_C = new float[27]); } }

        public static SphericalHarmonicsL2 operator *(SphericalHarmonicsL2 lhs, float rhs)
        {
            SphericalHarmonicsL2 r = new SphericalHarmonicsL2();
            for (int i = 0; i < 27; i++) r.C[i] = lhs.C[i] * rhs;
            return r;
        }
        public bool Equals(SphericalHarmonicsL2 other)
        {
            for (int i = 0; i < 27; i++) if (C[i] != other.C[i]) return false;
            return true;
        }
        public override bool Equals(object other) { return other is SphericalHarmonicsL2 && Equals((SphericalHarmonicsL2)other); }
        public override int GetHashCode() { int h = 17; for (int i = 0; i < 27; i++) h = h * 31 + C[i].GetHashCode(); return h; }
    }
}

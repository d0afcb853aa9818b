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
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum BuiltinRenderTextureType
    {
        PropertyName = -4, BufferPtr = -3, RenderTexture = -2, BindableTexture = -1, None = 0, CurrentActive = 1, CameraTarget = 2,
        Depth = 3, DepthNormals = 4, ResolvedDepth = 5, PrepassNormalsSpec = 7, PrepassLight = 8, PrepassLightSpec = 9,
        GBuffer0 = 10, GBuffer1 = 11, GBuffer2 = 12, GBuffer3 = 13, Reflections = 14, MotionVectors = 15
    }
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
    public enum CullMode { Off = 0, Front = 1, Back = 2 }
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
    public enum OpaqueSortMode { Default = 0, FrontToBack = 1, NoDistanceSort = 2 }

    public struct RenderTargetIdentifier
    {
        internal BuiltinRenderTextureType m_Type;
        internal int m_NameID;
        internal Texture m_Texture;
        public RenderTargetIdentifier(BuiltinRenderTextureType type) { m_Type = type; m_NameID = -1; m_Texture = null; }
        public RenderTargetIdentifier(int nameID) { m_Type = BuiltinRenderTextureType.PropertyName; m_NameID = nameID; m_Texture = null; }
        public RenderTargetIdentifier(string name) : this(Shader.PropertyToID(name)) { }
        public RenderTargetIdentifier(Texture tex) { m_Type = BuiltinRenderTextureType.RenderTexture; m_NameID = -1; m_Texture = tex; }
        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
        public static implicit operator RenderTargetIdentifier(int nameID) { return new RenderTargetIdentifier(nameID); }
        public static implicit operator RenderTargetIdentifier(string name) { return new RenderTargetIdentifier(name); }
        public static implicit operator RenderTargetIdentifier(Texture tex) { return new RenderTargetIdentifier(tex); }
        public static implicit operator RenderTargetIdentifier(RenderTexture tex) { return new RenderTargetIdentifier(tex); }
        public override string ToString() { return m_Texture != null ? m_Texture.name : m_Type.ToString(); }
    }

    /// <summary>Records the commands it is given (nothing executes them: there is no GPU).</summary>
    public class CommandBuffer : IDisposable
    {
        internal readonly List<string> m_Commands = new List<string>();
        public string name { get; set; } = "";

        public void Blit(Texture source, RenderTargetIdentifier dest) { m_Commands.Add("Blit " + (source != null ? source.name : "null") + " -> " + dest); }
        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat) { Blit(source, dest); }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { m_Commands.Add("Blit " + source + " -> " + dest); }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) { Blit(source, dest); }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass) { Blit(source, dest); }
        public void SetRenderTarget(RenderTargetIdentifier rt) { m_Commands.Add("SetRenderTarget " + rt); }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) { m_Commands.Add("DrawMesh " + (mesh != null ? mesh.name : "null")); }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass) { DrawMesh(mesh, matrix, material); }
        public void DrawRenderer(Renderer renderer, Material material) { m_Commands.Add("DrawRenderer"); }
        public void GetTemporaryRT(int nameID, int width, int height) { m_Commands.Add("GetTemporaryRT " + nameID); }
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) { GetTemporaryRT(nameID, width, height); }
        public void ReleaseTemporaryRT(int nameID) { m_Commands.Add("ReleaseTemporaryRT " + nameID); }
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) { m_Commands.Add("SetGlobalTexture " + name); }
        public void SetGlobalFloat(string name, float value) { m_Commands.Add("SetGlobalFloat " + name); }
        public void SetGlobalVector(string name, Vector4 value) { m_Commands.Add("SetGlobalVector " + name); }
        public void Clear() { m_Commands.Clear(); }
        public void Release() { m_Commands.Clear(); }
        public void Dispose() { Release(); }
    }

    /// <summary>Third-order spherical harmonics, 9 coefficients for each of r, g, b.</summary>
    public struct SphericalHarmonicsL2 : IEquatable<SphericalHarmonicsL2>
    {
        float[] m_C;

        float[] C { get { return m_C ?? (m_C = new float[27]); } }

        public float this[int rgb, int coefficient]
        {
            get { return C[rgb * 9 + coefficient]; }
            set { C[rgb * 9 + coefficient] = value; }
        }

        public void Clear() { m_C = new float[27]; }

        public void Evaluate(Vector3[] directions, Color[] results)
        {
            for (int i = 0; i < directions.Length && i < results.Length; i++)
                results[i] = new Color(this[0, 0], this[1, 0], this[2, 0], 1f);
        }

        public static SphericalHarmonicsL2 operator *(SphericalHarmonicsL2 lhs, float rhs)
        {
            SphericalHarmonicsL2 r = new SphericalHarmonicsL2();
            for (int i = 0; i < 27; i++) r.C[i] = lhs.C[i] * rhs;
            return r;
        }
        public static SphericalHarmonicsL2 operator *(float lhs, SphericalHarmonicsL2 rhs) { return rhs * lhs; }
        public static SphericalHarmonicsL2 operator +(SphericalHarmonicsL2 lhs, SphericalHarmonicsL2 rhs)
        {
            SphericalHarmonicsL2 r = new SphericalHarmonicsL2();
            for (int i = 0; i < 27; i++) r.C[i] = lhs.C[i] + rhs.C[i];
            return r;
        }
        public static bool operator ==(SphericalHarmonicsL2 lhs, SphericalHarmonicsL2 rhs) { return lhs.Equals(rhs); }
        public static bool operator !=(SphericalHarmonicsL2 lhs, SphericalHarmonicsL2 rhs) { return !lhs.Equals(rhs); }
        public bool Equals(SphericalHarmonicsL2 other)
        {
            for (int i = 0; i < 27; i++) if (C[i] != other.C[i]) return false;
            return true;
        }
        public override bool Equals(object other) { return other is SphericalHarmonicsL2 && Equals((SphericalHarmonicsL2)other); }
        public override int GetHashCode() { int h = 17; for (int i = 0; i < 27; i++) h = h * 31 + C[i].GetHashCode(); return h; }
    }
}

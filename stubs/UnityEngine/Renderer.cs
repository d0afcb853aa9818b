// Stand-in for Unity's renderers and scene components: Renderer, MeshRenderer, MeshFilter, LensFlare, FlareLayer, Projector, Rigidbody (they hold values; nothing is drawn or simulated).
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                m_Instanced = false;
            }
        }
        /// <summary>As Unity: the first access makes this renderer's own copies of its materials.</summary>
        public Material material
        {
            get
            {
                Instance();
                return m_Materials.Length > 0 ? m_Materials[0] : null;
            }
            set { sharedMaterial = value; m_Instanced = true; }
        }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null)
                {
                    Material copy = new Material(m_Materials[i]);
                    copy.name = m_Materials[i].name + " (Instance)";
                    m_Materials[i] = copy;
                }
        }

        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public Transform probeAnchor { get; set; }
        [Obsolete("useLightProbes property is deprecated. Use lightProbeUsage instead.")]
        public bool useLightProbes { get { return lightProbeUsage != LightProbeUsage.Off; } set { lightProbeUsage = value ? LightProbeUsage.BlendProbes : LightProbeUsage.Off; } }

        internal override Component CloneComponent()
        {
            Renderer copy = (Renderer)base.CloneComponent();
            copy.m_Materials = (Material[])m_Materials.Clone();
            copy.m_Instanced = false;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Instanced;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }

        internal override Component CloneComponent()
        {
            MeshFilter copy = (MeshFilter)base.CloneComponent();
            copy.m_Instanced = false;
            return copy;
        }
    }

    public class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
    }

    /// <summary>Marks a camera that draws lens flares (nothing is drawn here).</summary>
    public sealed class FlareLayer : Behaviour { }

    public class Projector : Behaviour
    {
    }

    /// <summary>Holds its values; there is no physics engine (the game's car physics is its own).</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }
}

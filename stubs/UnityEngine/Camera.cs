// Stand-in for Unity's Camera: real projection and screen/world conversions (using Screen's size); Render draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        Matrix4x4? m_Projection;
        Matrix4x4? m_WorldToCamera;
        float m_Aspect = -1f;
        readonly Dictionary<CameraEvent, List<CommandBuffer>> m_Buffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
            set
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            // A set aspect sticks here, with no ResetAspect as Unity has; only a value of 0 or
            // less falls back to the pixel width over height.
            set { m_Aspect = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue) return m_Projection.Value;
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            // Once set, this matrix overrides fieldOfView, aspect and the clip planes for good
            // here, since there is no ResetProjectionMatrix as in Unity.
            set { m_Projection = value; }
        }

        /// <summary>World to camera space: Unity's camera looks down -Z in its own space.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_WorldToCamera.HasValue) return m_WorldToCamera.Value;
                Transform t = transform;
                Matrix4x4 w2l = t != null ? Matrix4x4.TRS(t.position, t.rotation, Vector3.one).inverse : Matrix4x4.identity;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * w2l;
            }
            set { m_WorldToCamera = value; }
        }
        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = clip.w != 0f ? clip.w : 1f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return ViewportToScreenPoint(v);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }
        /// <summary>Viewport point with z = distance in front of the camera, to world space.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f, d = position.z;
            Vector3 view;
            if (m_Projection.HasValue)
            {
                Matrix4x4 inv = projectionMatrix.inverse;
                Vector3 nearP = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
                Vector3 farP = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
                float t = Math.Abs(farP.z - nearP.z) > 1e-6f ? (-d - nearP.z) / (farP.z - nearP.z) : 0f;
                view = Vector3.LerpUnclamped(nearP, farP, t);
            }
            else if (orthographic)
            {
                view = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, -d);
            }
            else
            {
                float tan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
                view = new Vector3(nx * d * tan * aspect, ny * d * tan, -d);
            }
            return cameraToWorldMatrix.MultiplyPoint3x4(view);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(a, b - a);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (GameObject go in GameObject.s_All)
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Component c in go.m_Components)
                    {
                        Camera cam = c as Camera;
                        if (cam != null && cam.enabled && !cam.m_Destroyed) list.Add(cam);
                    }
                }
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }

        /// <summary>Nothing is drawn; the target texture is cleared to the background colour when the camera clears.</summary>
        public void Render()
        {
            // A Skybox clear fills the texture with the flat background colour here, where Unity
            // would render the skybox.
            if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
            {
                Color[] px = targetTexture.EnsurePixels();
                for (int i = 0; i < px.Length; i++) px[i] = backgroundColor;
            }
        }

        /// <summary>
        /// Buffers are only stored; Render never runs them, whereas Unity executes them at their
        /// camera event.
        /// </summary>
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            List<CommandBuffer> list;
            if (!m_Buffers.TryGetValue(evt, out list)) m_Buffers[evt] = list = new List<CommandBuffer>();
            list.Add(buffer);
        }
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            List<CommandBuffer> list;
            if (m_Buffers.TryGetValue(evt, out list)) list.Remove(buffer);
        }

        internal override Component CloneComponent()
        {
            Camera copy = (Camera)base.CloneComponent();
            typeof(Camera).GetField("m_Buffers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(copy, new Dictionary<CameraEvent, List<CommandBuffer>>());
            return copy;
        }
    }
}

using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// The engine object an element draws through: a GameObject on the GUI layer and, as its mask
    /// says, a MeshRenderer, a MeshFilter and a Mesh of its own. Built from a mask (a new object) or
    /// around a GameObject made elsewhere (an instantiated prefab: its components are taken as found).
    /// </summary>
    public class CashedObject
    {
        /// <summary>
        /// The layer the GUI camera draws (Unity's built-in "UI" layer).
        /// </summary>
        public const int guiLayer = 5;

        public GameObject gameObject { get; private set; }
        public Transform transform { get; private set; }
        public CashedObjectContent mask { get; private set; }
        public MeshRenderer meshRenderer { get; private set; }
        public MeshFilter meshFilter { get; private set; }
        public Mesh mesh { get; private set; }

        /// <summary>
        /// True when the mesh belongs to someone else and is not destroyed with this object.
        /// </summary>
        public bool meshShared { get; private set; }

        public CashedObject(CashedObjectContent content)
        {
            gameObject = new GameObject("Element");
            gameObject.layer = guiLayer;
            transform = gameObject.transform;
            mask = CashedObjectContent.none;

            if ((content & CashedObjectContent.meshRenderer) != 0)
            {
                meshRenderer = gameObject.AddComponent<MeshRenderer>();
                mask |= CashedObjectContent.meshRenderer;
            }

            if ((content & CashedObjectContent.meshFilter) != 0)
            {
                meshFilter = gameObject.AddComponent<MeshFilter>();
                mask |= CashedObjectContent.meshFilter;
            }

            if ((content & CashedObjectContent.mesh) != 0)
            {
                mesh = new Mesh();
                mesh.name = "GUI mesh";
                if (meshFilter != null)
                    meshFilter.sharedMesh = mesh;
                mask |= CashedObjectContent.mesh;
            }
        }

        /// <summary>
        /// Wraps a GameObject made elsewhere (a prefab instance); it is moved to the GUI layer with
        /// all its children.
        /// </summary>
        public CashedObject(GameObject go)
        {
            gameObject = go;
            transform = go.transform;
            mask = CashedObjectContent.prefab;
            SetLayer(transform, guiLayer);

            meshRenderer = go.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
                mask |= CashedObjectContent.meshRenderer;

            meshFilter = go.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                mask |= CashedObjectContent.meshFilter;
                if (meshFilter.sharedMesh != null)
                {
                    mesh = meshFilter.sharedMesh;
                    meshShared = true;
                    mask |= CashedObjectContent.mesh;
                }
            }
        }

        static void SetLayer(Transform t, int layer)
        {
            t.gameObject.layer = layer;
            for (int i = 0; i < t.childCount; i++)
                SetLayer(t.GetChild(i), layer);
        }

        public bool CheckObjectMask(CashedObjectContent content)
        {
            return (mask & content) == content;
        }

        /// <summary>
        /// Draws another mesh; the own mesh is destroyed unless it was shared.
        /// </summary>
        public void ChangeMesh(Mesh newMesh, bool shared)
        {
            if (mesh != null && !meshShared && mesh != newMesh)
                Object.Destroy(mesh);

            mesh = newMesh;
            meshShared = shared;
            if (newMesh != null)
                mask |= CashedObjectContent.mesh;
            else
                mask &= ~CashedObjectContent.mesh;

            if (meshFilter == null && newMesh != null)
            {
                meshFilter = gameObject.GetComponent<MeshFilter>();
                if (meshFilter == null)
                    meshFilter = gameObject.AddComponent<MeshFilter>();
                mask |= CashedObjectContent.meshFilter;
            }

            if (meshFilter != null)
                meshFilter.sharedMesh = newMesh;
        }

        /// <summary>
        /// Lets the GameObject go: it leaves the element tree and is no longer destroyed with the
        /// element (the caller takes it over).
        /// </summary>
        public void DetachObject()
        {
            if (gameObject != null)
                transform.SetParent(null, true);
            gameObject = null;
            transform = null;
            meshRenderer = null;
            meshFilter = null;
            mesh = null;
            mask = CashedObjectContent.none;
        }

        /// <summary>
        /// Destroys the GameObject and the own mesh.
        /// </summary>
        public void Destroy()
        {
            if (mesh != null && !meshShared)
                Object.Destroy(mesh);
            if (gameObject != null)
                Object.Destroy(gameObject);
            gameObject = null;
            transform = null;
            meshRenderer = null;
            meshFilter = null;
            mesh = null;
        }
    }
}

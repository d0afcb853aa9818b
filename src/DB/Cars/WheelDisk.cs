using System;
using LanteTra;
using UnityEngine;

namespace DB.Cars
{
    /// <summary>
    /// The rim model of a wheel. Each rim design is its own bundle ("wheels/whl_N"); LoadAsset
    /// loads it, instantiates the model of the same name, paints it and calls onReady.
    /// </summary>
    public class WheelDisk
    {
        readonly Car car;
        public GameObject gameObject;
        public Paint paint;
        public Action onReady;
        public BundleDescriptor activeBundle { get; private set; }

        bool visible = true;
        bool removed;
        string loadingName;

        public WheelDisk(Car car, Paint paint)
        {
            this.car = car;
            this.paint = paint;
        }

        public void LoadAsset(string name)
        {
            loadingName = name;
            BundleManager.LoadBundle("wheels/" + name, name, bundle => BundleReady(name, bundle));
        }

        void BundleReady(string name, BundleDescriptor bundle)
        {
            // A newer LoadAsset or a removal makes this answer stale.
            if (removed || name != loadingName)
            {
                BundleManager.UnloadBundle(bundle);
                return;
            }

            GameObject template = bundle.GetObjectOrNull<GameObject>(name);
            GameObject obj = template != null ? UnityEngine.Object.Instantiate(template) : null;
            if (obj == null)
                obj = new GameObject(name);
            obj.name = name;
            // The parts the wheel code looks for ("blur" and "hide") exist even in a model without
            // them, e.g. a placeholder.
            EnsureChild(obj, "blur");
            EnsureChild(obj, "hide");

            if (gameObject != null)
                UnityEngine.Object.Destroy(gameObject);
            if (activeBundle != null && activeBundle != bundle)
                BundleManager.UnloadBundle(activeBundle);

            activeBundle = bundle;
            gameObject = obj;
            ApplyPaint();
            gameObject.SetActive(visible);
            if (car != null && !car.removed)
                car.AppendPart(gameObject);

            if (onReady != null)
                onReady();
        }

        static void EnsureChild(GameObject parent, string childName)
        {
            if (parent.transform.Find(childName) != null)
                return;
            var child = new GameObject(childName);
            child.transform.parent = parent.transform;
            child.transform.localPosition = Vector3.zero;
            // Each part is drawn on its own, so it carries a renderer like the rim model's parts.
            child.AddComponent<MeshFilter>();
            child.AddComponent<MeshRenderer>();
        }

        void ApplyPaint()
        {
            if (paint == null || paint.material == null)
                return;
            foreach (var renderer in gameObject.GetComponentsInChildren<Renderer>())
                renderer.sharedMaterial = paint.material;
        }

        /// <summary>
        /// Hands the current model over to the caller (who destroys it) and forgets it.
        /// </summary>
        public GameObject ReleaseBody()
        {
            var obj = gameObject;
            gameObject = null;
            return obj;
        }

        public void Hide()
        {
            visible = false;
            if (gameObject != null)
                gameObject.SetActive(false);
        }

        public void Show()
        {
            visible = true;
            if (gameObject != null)
                gameObject.SetActive(true);
        }

        public void Remove()
        {
            removed = true;
            if (gameObject != null)
                UnityEngine.Object.Destroy(gameObject);
            gameObject = null;
            if (activeBundle != null)
                BundleManager.UnloadBundle(activeBundle);
            activeBundle = null;
        }
    }
}

/*
 * Groups mesh renderers by shared material and merges each group of two or more into a single mesh
 * under a target transform, destroying the source objects. Callers feed renderers to
 * ProcessRenderer one by one, then call Bake once, and later call Clear to destroy the merged
 * meshes. The collection holds one CarBackeMeshElement per material. Each element keeps its
 * renderer list and the mesh it built, so Clear can find that mesh after Bake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DB.Cars
{

public class CarBackeMeshCollection
{
    /// <summary>
    /// Keyed by shared material. ProcessRenderer creates an entry the first time it sees a
    /// material, so every entry it adds holds at least one renderer.
    /// </summary>
    public Dictionary<Material, CarBackeMeshElement> elements;

    //****************************************
    public CarBackeMeshCollection()
	{
        elements = new Dictionary<Material, CarBackeMeshElement>(10);
	}

    //****************************************
    public void ProcessRenderer(MeshRenderer renderer)
    {
        var go = renderer.gameObject;
        var mat = renderer.sharedMaterial;

        // A renderer with no shared material joins no group, and Bake leaves it untouched.
        if (mat == null)
        {
            return;
        }

        if (elements.ContainsKey(mat))
        {
            var elem = elements[mat];
            elem.AddRenderer(renderer);
        }
        else
        {
            var elem = new CarBackeMeshElement(mat);
            elem.AddRenderer(renderer);

            elements[mat] = elem;
        }
    }

    //****************************************
    public void Bake(Transform targetTransform, Action<GameObject> objectProcess)
    {
        foreach (var kvp in elements)
        {
            var elem = kvp.Value;

            // A material used by only one renderer gains nothing from merging, so that object is
            // kept as it is.
            if (elem == null || elem.GetCount() < 2)
            {
                continue;
            }

            elem.Bake(targetTransform, objectProcess);
        }
    }

    //****************************************
    public void Clear()
    {
        foreach (var kvp in elements)
        {
            var elem = kvp.Value;

            // Only groups that Bake merged hold a result mesh, so the same count test picks them
            // out.
            if (elem == null || elem.GetCount() < 2)
            {
                continue;
            }

            elem.Clear();
        }
    }
};
//********************************************

public class CarBackeMeshElement
{
    public Material material;
    List<MeshRenderer> renderers;

    Mesh resultMesh;

    public CarBackeMeshElement(Material material)
    {
        this.material   = material;
        renderers       = new List<MeshRenderer>(10);
    }

    public void AddRenderer(MeshRenderer renderer)
    {
        renderers.Add(renderer);
    }

    public int GetCount()
    {
        return renderers.Count;
    }

    public void Bake(Transform targetTransform, Action<GameObject> objectProcess)
    {
        List<CombineInstance> combineInstances = new List<CombineInstance>(renderers.Count);

        var targetMatrix = targetTransform.worldToLocalMatrix;

        foreach (var renderer in renderers)
        {
            GameObject go = renderer.gameObject;
            var meshFilter = go.GetComponent<MeshFilter>();

            if (meshFilter == null)
            {
                continue;
            }

            var combineElem = new CombineInstance();

            Mesh mesh           = meshFilter.sharedMesh;
            combineElem.mesh    = mesh;
            // Vertices are moved into the target's local space: local-to-world places them in the
            // world, then world-to-local brings them under the target. With the target at world
            // (0,1,0) and a part at world (0,1,0), the part's vertices end up at the target's
            // local origin.
            combineElem.transform = targetMatrix * go.transform.localToWorldMatrix;

            combineInstances.Add(combineElem);
        }

        resultMesh = new Mesh();
        // The first true merges everything into one submesh, which the single material below can
        // cover. The second applies the per-instance transforms built above.
        resultMesh.CombineMeshes(combineInstances.ToArray(), true, true);
        // Passing true frees the CPU copy of the mesh, so scripts can no longer read or edit its
        // vertices after this.
        resultMesh.UploadMeshData(true);

        var bodyObj = new GameObject("backedBody_" + material.name);
        bodyObj.layer = 14;

        var meshFilterComp = bodyObj.AddComponent<MeshFilter>();
        var meshrenderer = bodyObj.AddComponent<MeshRenderer>();

        bodyObj.transform.parent        = targetTransform;

        meshFilterComp.sharedMesh       = resultMesh;

        var bodyTransform = bodyObj.transform;
        bodyTransform.parent            = targetTransform;
        bodyTransform.localPosition     = Vector3.zero;
        bodyTransform.localRotation     = Quaternion.identity;
        bodyTransform.localScale        = Vector3.one;

        meshrenderer.sharedMaterial   = material;

        // The callback sees the new object while the source objects still exist, because Unity's
        // Destroy takes effect only at the end of the frame.
        objectProcess?.Invoke(bodyObj);

        // Every grouped renderer's object is destroyed, children included, even one that was
        // skipped above for lacking a MeshFilter.
        foreach (var renderer in renderers)
        {
            UnityEngine.Object.Destroy(renderer.gameObject);
        }

        combineInstances.Clear();
    }

    public void Clear()
    {
        // Only the mesh from the latest Bake is held here. The created GameObject is not
        // destroyed.
        if (resultMesh != null)
        {
            UnityEngine.Object.Destroy(resultMesh);
        }
    }
};
}

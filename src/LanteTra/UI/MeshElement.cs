using UnityEngine;

namespace LanteTra.UI {
    /// <summary>
    /// Элемент, который имеет меш, но не требует полигонов для отображения чего либо
    ///  Отличается от Panel, так как это простой класс, который сначала грузит заранее загоовленный меш,
    /// а потом просто его передает в рендер. Например это нужно для 3D графики.
    ///
    /// При этом очевидно, что у этого класса нет методов работы с границами.
    /// </summary>
    public class MeshElement : MeshRendererElement {
        public MeshElement(Mesh mesh, bool meshShared = false) {
            // meshShared is passed on to ChangeMesh, so a mesh used elsewhere can be marked as
            // shared.
            cashedObject.ChangeMesh(mesh, meshShared);
            (cashedObject.meshRenderer).sharedMaterial = material = GetMaterial(shaderNormal);
            RenderMode_Reset();
        }

        public MeshElement() {
            (cashedObject.meshRenderer).sharedMaterial = material = GetMaterial(shaderNormal);
            RenderMode_Reset();
        }

        public Material GetCurrentMaterial() {
            return material;
        }

        protected override CashedObject InitGO() {
            var g = GetObject(CashedObjectContent.MeshObject);
            return g;
        }
    }
}

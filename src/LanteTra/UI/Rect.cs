/*
 * Rect is a basic element whose cropping hides a mesh renderer that lies fully outside the crop
 * rectangle. For a visible element with its own material, it passes the crop edges to the shader.
 * MeshRendererElement extends Rect and creates its cached object with a mesh.
 */
using UnityEngine;

namespace LanteTra.UI {
    /// <summary>
    /// Простейший элемент GUI.
    /// </summary>
    public class Rect : Element {
        public Rect(GUI owner) : base(owner) {
        }

        public Rect() {
        }

        public override void Crop(StyleRect crop) {
            base.Crop(crop);
            if (desableCroping) return;
            
            // Applies only when the cached object has a mesh renderer. The element is deactivated
            // if it lies wholly outside the crop on any side.
            if ((cashedObject.mask & CashedObjectContent.meshRenderer) != 0) {
                if (clientRect.right < crop.left
                    || clientRect.left > crop.right
                    || clientRect.bottom < crop.top
                    || clientRect.top > crop.bottom)
                    gameObject.SetActive(false);
                else {
                    gameObject.SetActive(true);
                    if (material != null && !materialIsShared) {
                        // Left and top are negated when packed. For example, a crop of (10, 20,
                        // 300, 400) becomes (-10, -20, 300, 400). Shared materials are skipped, so
                        // one element's crop does not reach another.
                        material.SetVector("_Crop", new Vector4(-crop.left, -crop.top, crop.right, crop.bottom));
                    }
                }
            }
        }
    }

    public class MeshRendererElement : Rect {
        public MeshRendererElement(GUI owner) : base(owner) {
        }

        public MeshRendererElement() {
        }

        protected override CashedObject InitGO() {
            var g = GetObject(CashedObjectContent.MeshObject);
            return g;
        }
    }
}

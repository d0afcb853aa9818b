/*
 * Shows a 3D model of the bound layer's prefab inside a slot, and opens the sample selector for
 * the layer's partition when tapped. Meshes are taken with Layer.LockMesh and given back with
 * Layer.ReleaseMesh, both when another layer is bound and when the preview is removed.
 */
using LanteTra.UI;
using UnityEngine;
using DB.Cars.Aero;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	public class LayerPreview : Panel
	{
		Element layerRenderer;
		string meshName;
		Layer layer;

		public LayerPreview () : base (new ScreenHeight(0.0131f))
		{
            SetName("LayerPreview");

			Atlas atlas = Atlas.Get("vinyls");
			SetSprite(atlas["sampleSelector.slot.back"], 10)
				.Style("width:0.1842sh;height:0.1842sh;");

			onTap += TapAction;
		}

		void TapAction (LanteTra.UI.Element pSender, LanteTra.UI.Event pEvent)
		{
			// Uses the layer from the most recent SetLayer call.
			EditorTB.current.OpenSampleSelector( layer.partition );
		}

		public void SetLayer(Layer layer)
		{
			this.layer = layer;

			//remove old model:
			if (layerRenderer != null)
			{
				// Release the previous mesh before binding, so each LockMesh has exactly one
				// matching ReleaseMesh.
				layerRenderer.Remove();
				layerRenderer = null;
				Layer.ReleaseMesh(meshName);
				meshName = null;
			}

			// An empty slot (no partition or a negative id) leaves no model and meshName null.
			if (layer.partition == VinylPartition.none || layer.id < 0)
			{
				return;
			}

			LayerPrefab prefab = LayerPrefab.GetPrefab(layer.partition, layer.id);

			meshName = prefab.modelName;

			Mesh mesh = Layer.LockMesh(meshName);
			layerRenderer = new MeshElement(mesh, true);

			float size = LanteTra.UI.GUI.screenHeight * 0.065f;
			// The negative scale mirrors the model on both axes at 6.5% of screen height.
			layerRenderer.scale = new Vector2(-size, -size);
			layerRenderer.Style("center:0px;middle:0px;").AppendTo(this)
                .Render_MeshColor(RMode_MeshColor.multiplay)
                ;
		}

		public override void Remove()
		{
			base.Remove();

			if (meshName != null)
			{
				Layer.ReleaseMesh(meshName);
			}
		}
	}
}

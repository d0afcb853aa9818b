/*
 * Shows one aerography layer as a square slot with a small mesh preview of its sample and an edit
 * badge. Tapping the slot passes the layer to the edit callback. The preview mesh is locked by
 * name when it is built and released by that name in Remove.
 */
using Unit = LanteTra.UI.Unit;

namespace DB.GUI.Garage.Vinyl.Base
{
	using DB.Cars.Aero;
	using LanteTra.UI;
	using System;
	using UnityEngine;

	public class LayerThumb : Panel
	{
		Layer layer;
		string meshName;
		Atlas atlas;

		public LayerThumb(Layer layer, Action<Layer> onLayerEdit) : base(new ScreenHeight(0.0131f))
		{
			this.layer = layer;

			atlas = Atlas.Get("vinyls");

			SetSprite(atlas["layersBar.slot.back"], new Unit(10)).Style("width:0.1789sh;height:0.1789sh;middle:0px;");

			CreateLayerSample();
			CreateEditButton();

			onTap += delegate(Element s, LanteTra.UI.Event e){
				onLayerEdit(layer);
			};
		}

		private void CreateLayerSample()
		{
			// A layer with no partition or a negative id has no sample yet. No preview is made
			// then, and meshName stays null.
			if(layer.partition == VinylPartition.none || layer.id < 0)
			{
				return;
			}

			LayerPrefab prefab = LayerPrefab.GetPrefab(layer.partition, layer.id);
			meshName = prefab.modelName;
			Mesh mesh = Layer.LockMesh(meshName);
			MeshElement meElement = new MeshElement(mesh);

			// The preview scale follows screen height: at 1000 px, both axes become -65.
			float scale = LanteTra.UI.GUI.screenHeight * -0.065f;
			meElement.scale = new Vector2(scale, scale);

			meElement.Style("center:0px;middle:0px;").AppendTo(this).Render_MeshColor();
		}

		private void CreateEditButton()
		{
			Element icon = new TexturedRect().SetSprite(atlas["layersBar.slot.edit"]).Style("right:0.005sh;top:0.005sh;z-index:10;").AppendTo(this);
		}

		public override void Remove()
		{
			base.Remove();

			Layer.ReleaseMesh(meshName);
		}
	}
}

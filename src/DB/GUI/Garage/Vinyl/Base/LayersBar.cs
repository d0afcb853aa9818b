/*
 * Runs the bottom strip of the vinyl toolkit: a horizontal scrolling zone that holds one
 * LayerThumb per layer on the current side, followed by the add button. SetAerography must be
 * called before SetSide or UpdateThumbsList, because it allocates the thumbs list. Both rebuild
 * the strip: they remove every old thumb, create new ones from the filtered layers and lay them
 * out again. Tapping a thumb or the add button hands a layer to VinylTB.EditLayer.
 */
using Unit = LanteTra.UI.Unit;

namespace DB.GUI.Garage.Vinyl.Base
{
	using LanteTra.UI;
	using System.Collections.Generic;
	using UnityEngine;
	using Aero = DB.Cars.Aero;

	public class LayersBar : TexturedRect
	{
		Aero.Aerography aerography;
		List<Aero.Layer> layers;
		List<LayerThumb> thumbs;
		AddButton addButton;
		VinylTB ownerTool;

		ScrollingZoneHorizontal scrollingZone;

		Aero.Side side;

		public LayersBar(VinylTB ownerTool)
		{
			this.ownerTool = ownerTool;

			Style("width:100%;height:0.2039sh;color:#0007;bottom:0px;").AppendTo(ownerTool.container);

			scrollingZone = (new ScrollingZoneHorizontal().Style("width:100%;height:100%;").AppendTo(this) as ScrollingZoneHorizontal);

			CreateAddButton();
		}

		public LayersBar SetAerography(Aero.Aerography aerography)
		{
			this.aerography = aerography;
			layers = this.aerography.GetLayers();

			if (thumbs == null){
				thumbs = new List<LayerThumb>(layers.Count + 30);
			}

			// Thumbs are built only once a side is known; until then, SetSide builds them.
			if(side != Aero.Side.unknown){
				UpdateThumbsList();
			}


			return this;
		}

		public void SetSide(Aero.Side side)
		{
			this.side = side;

			UpdateThumbsList();
		}

		public void UpdateThumbsList()
		{
			foreach (LayerThumb thumb in thumbs)
			{
				if (thumb != null){
					thumb.Remove();
				}
			}
			thumbs.Clear();

			CreateLayersThumbs();
			CalculateThumbsPositions();
		}


		private void CreateAddButton()
		{
			addButton = new AddButton(delegate
			{
				// A new layer is created on the current side and opened for editing at once.
				Aero.Layer layer = aerography.CreateLayer(side);
				ownerTool.EditLayer(layer);
				
			});
			addButton.AppendTo(scrollingZone);
		}

		private void CreateLayersThumbs()
		{
			Aero.Side flipedSide = Aero.Side.unknown;

			if (side == Aero.Side.left){
				flipedSide = Aero.Side.right;
			}else if (side == Aero.Side.right){
				flipedSide = Aero.Side.left;
			}

			// Only layers whose side equals the current side get a thumb, kept in their order in
			// the aerography list.
			List<Aero.Layer> filteredLayers = layers.FindAll(delegate(Aero.Layer layer)
			{
				if(layer.side == side)
				{
					return true;
				}
				return false;
			});


			int count = filteredLayers.Count;

			for (int i = 0; i < count; i++)
			{
				Aero.Layer layer = filteredLayers[i];
				LayerThumb thumb = CreateLayetThumb(layer);

				thumbs.Add(thumb);
				thumb.AppendTo(scrollingZone);
			}
		}

		private void CalculateThumbsPositions()
		{
			int thumbsCount = thumbs.Count;
			float screenHeight = LanteTra.UI.GUI.screenHeight;
			// Sizes are rounded to whole pixels. At a 1000 px screen height, offset is 20 and
			// thumbSize is 210, so three thumbs sit at 20, 230 and 440. The add button goes to 690
			// and the scroll size is 920.
			int offset = (int)(0.02f * screenHeight + 0.5f);
			int thumbSize = (int)(0.21f * screenHeight + 0.5f);

			for (int i = 0; i < thumbsCount; i++)
			{
				LayerThumb thumb = thumbs[i];
				thumb.left = new Unit(offset + thumbSize * i);
			}

			addButton.left = new Unit(0.06f * screenHeight + thumbSize * thumbsCount);

			scrollingZone.scrollingZoneSize = 0.29f * screenHeight + thumbSize * thumbsCount;
		}


		private LayerThumb CreateLayetThumb(Aero.Layer layer)
		{
			LayerThumb thumb;

			thumb = new LayerThumb(layer, delegate (Aero.Layer l) {
				ownerTool.EditLayer(l);
			});
			thumb.AppendTo(this);

			return thumb;
		}
	}
}

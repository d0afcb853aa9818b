/*
 * Opens a modal sample picker over a frozen, desaturated capture of the 3D view. It has a
 * six-column grid of sample slots and a partition strip below. Choosing a partition rebuilds the
 * grid. Tapping a slot raises onSampleSelected, and escape raises onCansled; both paths then
 * remove the picker. Removing it pops the escape action and restarts camera rendering, so every
 * exit must go through Remove.
 */
using System.Collections.Generic;

using DB.Cars;
using DB.Cars.Aero;
using DB.Progress;
using DB.Progress.Collections;

using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	public class SampleSelector : TexturedRect
	{
		public event System.Action<VinylPartition, int> onSampleSelected;
		public event System.Action onCansled;

		ScrollingZoneVertical sampleHolder;
		Element partitionHolder;

		List<SampleSlot> slotsList;
		PartitionSelector partitionSelector;
		Camera3D camera;

		public SampleSelector(VinylPartition currentPartition)
		{
			Style("width:100%;height:100%;z-index:200;saturation:0;")
				.Render_Correction(RMode_Correction.saturation)
				.AppendToRoot();

			Atlas atlas = Atlas.Get("shared");
			AtlasSprite shader = atlas["screen.shader"];

			TileTextureRect space = new TileTextureRect()
				.SetTexture(shader.texture, shader.uv, new UnityEngine.Vector2(100, 70), UnityEngine.Vector2.zero)
				.Style("width:100%;height:100%;z-index:10;")
				.AppendTo(this) as TileTextureRect;

			camera = LanteTra.Environment.current.GetCamera();
			// The camera stays stopped until Remove calls ContinueRendering.
			UnityEngine.RenderTexture texture = camera.CaptureScreenAndStopRendering();
			SetTexture(texture);

			sampleHolder = new ScrollingZoneVertical()
				.SetName("sampleHolder")
				.Style("width:1.2105sh;height:0.8157sh;center:0px;top:0px;color:#fff2;")
				.AppendTo(space) as ScrollingZoneVertical;

			partitionSelector = new PartitionSelector().AppendTo(space) as PartitionSelector;

			slotsList = new List<SampleSlot>(50);

			LanteTra.Environment.current.PushEscapeAction(() =>
			{
				if (onCansled != null) onCansled();
				// Removal is deferred until before the next update instead of running inside the
				// escape callback.
				LanteTra.Application.ExecuteBeforeUpdate(() => { Remove(); });
				return false;
			});

			SetPartition(currentPartition);

			partitionSelector.onPartitionSelected += p =>
			{
				SetPartition(p);
			};
		}

		void SetPartition(VinylPartition partition)
		{
			// Removing each slot releases its locked mesh before the list and holder are cleared.
			foreach (SampleSlot slot in slotsList)
				if (slot != null) slot.Remove();

			slotsList.Clear();

			sampleHolder.Empty();

			// A partition absent from the switch keeps a count of 0 and shows no slots.
			int count = 0;
			switch (partition)
			{
				case VinylPartition.primitives: count = 8; break;
				case VinylPartition.geometry: count = 15; break;
				case VinylPartition.erase: count = 4; break;
				case VinylPartition.strips: count = 12; break;
				case VinylPartition.stars: count = 6; break;
				case VinylPartition.digits: count = 60; break;
				case VinylPartition.alphabet: count = 26; break;
				case VinylPartition.lightings: count = 5; break;
				case VinylPartition.tribal: count = 12; break;
				case VinylPartition.skulls: count = 12; break;
				case VinylPartition.fire: count = 20; break;
				case VinylPartition.blot: count = 12; break;
				case VinylPartition.flags: count = 31; break;
				case VinylPartition.wings: count = 14; break;
			}

			PartitionOpeningData partitionData = LayerPrefab.GetPartitionData(partition);
			// This is the total count of collected vinyl items, not a per-partition count.
			int recived = DB.Progress.Collections.Storage.GetItems(CollectionItemID.vinyls).count;

			bool opened = partitionData.opened;

			float screenHeight = LanteTra.UI.GUI.screenHeight;

			// At screenHeight 720, an opened partition starts rows at 33 px and a locked one at 89
			// px. The larger top margin leaves room for the progress panel.
			int standartHeight = opened ?
				(int)(0.046f * screenHeight + 0.5f) :
				(int)(0.1236f * screenHeight + 0.5f);

			int standartStep = (int)(0.2f * screenHeight + 0.5f);
			int standartPad = (int)(0.2f * screenHeight + 0.5f);

			for (int i = 0; i < count; i++)
			{
				SampleSlot slot = new SampleSlot(partition, i + 1, SampleSelected).
					AppendTo(sampleHolder) as SampleSlot;
				slotsList.Add(slot);

				// Slot ids are 1-based and rows hold 6. With a step of 144, i = 7 lands at row 1,
				// column 1: top 33 + 144 = 177, left 144.
				slot.top = 1f * (standartHeight + standartStep * (i / 6));
				slot.left = 1f * (standartPad * (i % 6));
			}

			// For 15 samples: 2 * 144 + 288 = 576.
			sampleHolder.scrollingZoneSize = (count / 6) * standartStep + standartStep + standartStep;

			if (!opened)
			{
				Element progressHolder = new PogressHolder(recived, partitionData.collectionCount).
					AppendTo(sampleHolder);
			}

		}

		public void SampleSelected(VinylPartition partition, int id)
		{
			// The event is raised without a null check, so a handler must be attached before any
			// slot can be tapped.
			onSampleSelected(partition, id);
			LanteTra.Application.ExecuteBeforeUpdate(() =>
			{
				Remove();
			});
		}

		public override void Remove()
		{
			base.Remove();

			LanteTra.Environment.current.PopEscapeAction();
			camera.ContinueRendering();
		}
    }
}

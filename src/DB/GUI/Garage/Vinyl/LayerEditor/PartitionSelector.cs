/*
 * Lays out a horizontally scrolling strip of partition tiles in a fixed order. A tap on a tile
 * raises onPartitionSelected with that tile's partition.
 */
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using DB.Cars.Aero;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	public class PartitionSelector : TexturedRect
	{
		public event System.Action<VinylPartition> onPartitionSelected;

		PartitionIcon[] iconsList;
		ScrollingZoneHorizontal scrollingZone;

		public PartitionSelector()
		{
			SetName("sampleHolder")
				.Style("width:100%;height:0.22sh;center:0px;bottom:0px;color:#000;");

			scrollingZone = new ScrollingZoneHorizontal()
								.Style("width:100%;height:100%;")
								.AppendTo(this) as ScrollingZoneHorizontal;

			VinylPartition[] partitions =
			{
				VinylPartition.primitives,
				VinylPartition.geometry,
				VinylPartition.erase,
				VinylPartition.strips,
				VinylPartition.stars,
				VinylPartition.digits,
				VinylPartition.alphabet,
				VinylPartition.flags,
				VinylPartition.lightings,
				VinylPartition.tribal,
				VinylPartition.blot,
				VinylPartition.fire,
				VinylPartition.skulls,
				VinylPartition.wings
			};

			iconsList = new PartitionIcon[partitions.Length];

			float screenHeight = LanteTra.UI.GUI.screenHeight;
			// With screenHeight 720, the margin is (int)(36 + 0.5) = 36 and the step is
			// (int)(188.1 + 0.5) = 188. Icon 2 then sits at 412, and the scroll size is 188 * 14 +
			// 72 = 2704.
			int standartHeight = (int)(screenHeight * 0.05f + 0.5f);
			int standartStep = (int)(screenHeight * 0.2613f + 0.5f);

			for(int i=0; i<partitions.Length; i++)
			{
				VinylPartition part = partitions[i];

				PartitionIcon partIcon = new PartitionIcon(part)
					.Style("middle:0px;")
					.AppendTo(scrollingZone)
					as PartitionIcon;

				partIcon.left = 1f * i * standartStep + standartHeight;

				// The closure captures part, which is declared inside the loop body, so each tile
				// reports its own partition.
				partIcon.onTap += (s, e) =>
				{
					if(onPartitionSelected != null) onPartitionSelected(part);
				};
				
				iconsList[i] = partIcon;
			}

			scrollingZone.scrollingZoneSize = standartStep * partitions.Length + standartHeight + standartHeight;
		}

		public void ScrollTo(VinylPartition partition)
		{
			float screenHeight = LanteTra.UI.GUI.screenHeight;

			for(int i=0; i<iconsList.Length; i++)
			{
				PartitionIcon pi = iconsList[i];

				if(pi.partition == partition)
				{
					float scroll = (i - 3) * (screenHeight * 0.2613f);
					if (scroll < 0) scroll = 0;
				}
			}
		}
    }
}

/*
 * Builds the tile for one vinyl partition: a background sprite chosen by partition, a dark name
 * bar along the bottom, and a lock badge when the partition is not opened. Tap handling is
 * attached by the selector that creates the tile. The selector also reads the public partition
 * field to find this tile again.
 */
using LanteTra;
using LanteTra.UI;
using DB.Cars.Aero;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
    public class PartitionIcon : TexturedRect
    {
        public readonly VinylPartition partition;

        public PartitionIcon(VinylPartition partition)
        {
            var partitionData = LayerPrefab.GetPartitionData(partition);

            this.partition = partition;

            Atlas uiAtlas = Atlas.Get("vinyls");

            // The dark bar sits just above the bottom edge with z-index 10, and the name label
            // fills it.
            var nameHolder = new TexturedRect()
                .Style("width:100%;height:0.0473sh;color:#000c;z-index:10;bottom:0.0078sh;")
                .AppendTo(this);

            var name = new Label(0.037f.ScreenHeight(), Font.TextAlign.center, Font.TextVAlign.top, null)
                .SetText("Раздел!")
                .SDF_SetThreshold(0.15f, 0.5f)
                .Style("width:100%;height:100%;top:0.0sh;")
                .AppendTo(nameHolder) as Label;

            // The final text comes from LayerPrefab for this partition.
            name.SetText(LayerPrefab.GetPartitionName(partition));

            // Each listed partition maps to one sprite key in the vinyls atlas. A partition value
            // absent from this switch leaves the tile without a background sprite.
            switch (partition)
            {
                case VinylPartition.primitives:
                    SetSprite(uiAtlas["partition.icon.primitive"]);
                    break;
                case VinylPartition.geometry:
                    SetSprite(uiAtlas["partition.icon.geometry"]);
                    break;
                case VinylPartition.erase:
                    SetSprite(uiAtlas["partition.icon.erase"]);
                    break;
                case VinylPartition.strips:
                    SetSprite(uiAtlas["partition.icon.strips"]);
                    break;
                case VinylPartition.stars:
                    SetSprite(uiAtlas["partition.icon.starts"]);
                    break;
                case VinylPartition.digits:
                    SetSprite(uiAtlas["partition.icon.digits"]);
                    break;
                case VinylPartition.alphabet:
                    SetSprite(uiAtlas["partition.icon.alphabet"]);
                    break;
                case VinylPartition.lightings:
                    SetSprite(uiAtlas["partition.icon.lightning"]);
                    break;
                case VinylPartition.tribal:
                    SetSprite(uiAtlas["partition.icon.tribal"]);
                    break;
                case VinylPartition.blot:
                    SetSprite(uiAtlas["partition.icon.blot"]);
                    break;
                case VinylPartition.fire:
                    SetSprite(uiAtlas["partition.icon.fire"]);
                    break;
                case VinylPartition.skulls:
                    SetSprite(uiAtlas["partition.icon.skulls"]);
                    break;
                case VinylPartition.wings:
                    SetSprite(uiAtlas["partition.icon.wings"]);
                    break;
                case VinylPartition.flags:
                    SetSprite(uiAtlas["partition.icon.flags"]);
                    break;
            }

            // The opened flag comes from the same partition data fetched at the start. Only locked
            // partitions get the badge, placed in the top-right corner.
            if(!partitionData.opened)
            {
                TexturedRect lockIcon = new TexturedRect().
                    SetSprite(uiAtlas["partition.lock"]).
                    Style("right:0.0157sh;top:0.0065sh;")
                    .AppendTo(this) as TexturedRect;
            }
        }
    }
}

using DB.GUI.Garage.Wheels;
using DB.Progress.MetaData;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Tutorial.Features
{
	/// <summary>
	/// First look at the wheel partitions: a hint over the partition tabs of the wheels toolkit. The
	/// feature counts as shown once the player switches partition; the hint goes with the toolkit.
	/// </summary>
	public class Wheels
	{
		readonly WheelTB toolkit;
		readonly InfoWindow info;

		public Wheels(WheelTB toolkit)
		{
			this.toolkit = toolkit;

			info = new InfoWindow()
				.SetText(Localization.GetStringOrNull("training.feature.wheels") ?? "Tap a tab to see other wheel types", 0.6f)
				.SetArrow(ArrowSide.top, ArrowPosition.middle)
				.StartArrawAnimation();
			info.Style("top:0.23sh;center:0px;").AppendTo(toolkit.container);

			toolkit.partitionSelector.onPartitionChanged += PartitionChanged;
		}

		void PartitionChanged(int partition)
		{
			toolkit.partitionSelector.onPartitionChanged -= PartitionChanged;
			GameMetaData.featureReference.SetRefereced(GameFeature.stylingPartition);
			if (!info.removed)
				info.RemoveInfo();
		}
	}
}

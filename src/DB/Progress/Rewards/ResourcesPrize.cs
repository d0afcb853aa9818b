/*
 * Shows a resource reward using the icon_big texture "res_" followed by the numeric resource id.
 */
namespace DB.Progress.Rewards {
	public class ResourcesPrize : RoulettePrize {
		public ResourcesPrize( ProgressReward reward ) : base( reward ) {

			SetIcon( "icon_big", "res_" + (int) ( (Resources) reward ).resource );

		}
	}
}

/*
 * Shows a booster reward using the icon_big texture "booster_" followed by the numeric boosterID.
 */
namespace DB.Progress.Rewards {
	public class BoosterPrize : RoulettePrize {
		public BoosterPrize( ProgressReward reward ) : base( reward ) {
			SetIcon( "icon_big", "booster_" + (int) ( (Boosters) reward ).boosterID );
		}
	}
}

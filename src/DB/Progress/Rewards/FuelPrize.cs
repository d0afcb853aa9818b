/*
 * Shows a fuel reward using the fuel texture from the icon_big bundle.
 */
namespace DB.Progress.Rewards {
	public class FuelPrize : RoulettePrize {

		public const float scaleKoef = 1.68f;

		public FuelPrize( ProgressReward reward ) : base( reward ) {
			SetIcon( "icon_big", "fuel" );

		}
	}
}

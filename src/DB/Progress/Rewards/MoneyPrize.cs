/*
 * Shows a money reward using the silver_1 texture from the icon_big bundle.
 */
namespace DB.Progress.Rewards {
	public class MoneyPrize : RoulettePrize {

		public const float scaleKoef = 1.68f;

		public MoneyPrize( ProgressReward reward ) : base( reward ) {
			SetIcon( "icon_big", "silver_1" );
		}
	}
}

/*
 * Shows a gold reward using the gold_1 texture from the icon_big bundle.
 */
namespace DB.Progress.Rewards {
	public class GoldPrize : RoulettePrize {

		public const float scaleKoef = 1.68f;

		public GoldPrize( ProgressReward reward ) : base( reward ) {
			SetIcon( "icon_big", "gold_1" );
		}
	}
}

/*
 * Shows a chips reward using the fishka texture from the icon_big bundle.
 */
namespace DB.Progress.Rewards {
	public class ChipsPrize : RoulettePrize {

		public const float scaleKoef = 1.68f;

		public ChipsPrize( ProgressReward reward ) : base( reward ) {
			SetIcon( "icon_big", "fishka" );
		}
	}
}

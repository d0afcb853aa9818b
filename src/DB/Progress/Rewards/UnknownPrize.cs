/*
 * Shows a placeholder reward using the roulette atlas sprite, built on a zero-count unknown
 * reward, with no flare.
 */
using LanteTra.UI;

namespace DB.Progress.Rewards {
	public class UnknownPrize : RoulettePrize {
		public UnknownPrize() : base( new UnknownReward( 0 ) ) {
			SetIcon( Atlas.Get( "roulette" )["unknown.reward"], SpriteSetMode.textureAndSize );
		}

		public override bool IsNeedFlare() {
			return false;
		}
	}
}

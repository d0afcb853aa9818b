/*
 * Shows a special-offer reward icon chosen by action id, captioned with the negated sale amount,
 * so a saleAmount of 30 shows "-30%".
 */
using LanteTra.UI;

namespace DB.Progress.Rewards {
	public class RouletteSpecialOfferIcon : AbstractRouletteRewardIcon {
		public RouletteSpecialOfferIcon( ProgressReward reward ) : base( reward ) {
			var specialOfferReward = (SpecialOfferReward) reward;
			SetIcon( "icon_big", "offer_" + (int) specialOfferReward.actionId );
			SetText( -specialOfferReward.saleAmount + "%" );
		}
	}
}

/*
 * Shows a special-offer reward whose icon is picked by action id and whose caption is the raw hint
 * text, replacing the base class's uppercased caption.
 */
namespace DB.Progress.Rewards {
	public class SpecialOfferPrize : RoulettePrize {
		public SpecialOfferPrize( ProgressReward reward ) : base( reward ) {
			var specialOfferReward = (SpecialOfferReward) reward;
			SetIcon( "icon_big", "offer_" + (int) specialOfferReward.actionId );
			SetText( specialOfferReward.hintText );
		}
	}
}

/*
 * Shows a chest reward, mapping the small, medium and huge chest types to their icon_big textures.
 */
using DB.Chest;

namespace DB.Progress.Rewards {
	public class ChestPrize : RoulettePrize {
		public ChestPrize( ProgressReward reward ) : base( reward ) {
			// Any other chest type sets no icon, so the icon stays hidden.
			switch ( ( (Chest) reward ).typeChest ) {
				case ChestType.small:
					SetIcon( "icon_big", "chest_small" );
					break;
				case ChestType.medium:
					SetIcon( "icon_big", "chest_medium" );
					break;
				case ChestType.huge:
					SetIcon( "icon_big", "chest_big" );
					break;
			}
		}
	}
}

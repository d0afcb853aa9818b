/*
 * Shows a skill-points reward using the skill_point texture from the icon_big bundle.
 */
namespace DB.Progress.Rewards {
	public class SkillPointsPrize : RoulettePrize {
		public SkillPointsPrize( ProgressReward reward ) : base( reward ) {
			SetIcon( "icon_big", "skill_point" );
		}
	}
}

/*
 * Experience reward: applying it adds the count to the player's experience, and its hint is the
 * localized experience label.
 */
namespace DB.Progress.Rewards {
	public class ExpaReward : ProgressReward	{
		public ExpaReward(int count) : base(count, RewardType.expa)
		{
		}

        public override void ApplayReward()
        {
            PlayerState.AddExperiance(count);
        }

        public override string hintText
		{
			get
			{
				return LanteTra.Localization.GetString("card.type.exp");
			}
		}
	}
}

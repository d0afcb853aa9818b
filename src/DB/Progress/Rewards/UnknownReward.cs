using System;

namespace DB.Progress.Rewards {
	/// <summary>
	/// Fallback reward for unrecognised types. It grants nothing and has an empty hint.
	/// </summary>
	public class UnknownReward : ProgressReward {
		public UnknownReward(int count = 0) : base(count, RewardType.unknown) {
        }

        public override string hintText
		{
			get
			{
                return String.Empty;
			}
		}
	}
}

/*
 * Groups a reward type with two integer values, param and count.
 */
namespace DB.Activty.Events
{
	public  struct EventReward
	{
		public EventRewardType		type;
		public int					param;
		public int					count;

	}
}

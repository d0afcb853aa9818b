/*
 * Activity that also carries a boss id and progress counters, set by its constructor.
 */
namespace DB.Activty
{
    public class Activity_Boss : Activity
    {
	    public int progress_length;
	    public int progress_current;
	    public int bossId;
	
	    public Activity_Boss(int id, int current, int length)
	    {
		    bossId = id;
		    progress_current = current;
		    progress_length = length;
	    }

    }
}

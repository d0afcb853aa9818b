/*
 * Activity for a ladder position, with its current step and total length fixed at construction.
 */
using DB;

namespace DB.Activty
{
    public class Activity_Ladder : Activity
    {
	    public readonly int currentStep;
	    public readonly int totalLength;

	    public Activity_Ladder(int step, int totalLength)
	    {
		    this.totalLength = totalLength;
		    this.currentStep = step;	
	    }
    }
}

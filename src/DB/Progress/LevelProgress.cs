/*
 * Holds a level's experience bounds and current experience; progress gives the fraction covered,
 * e.g. min 100, max 200, current 150 gives 0.5.
 */
namespace DB.Progress
{
    public struct LevelProgress
    {
        public int minExpa;
        public int maxExpa;
        public int current;

        public LevelProgress(int min, int max, int current)
        {
            this.minExpa = min;
            this.maxExpa = max;
            this.current = current;
        }

        public float progress {
            get { return (this.current - minExpa) / (float)(maxExpa - minExpa); }
        }
    }
}

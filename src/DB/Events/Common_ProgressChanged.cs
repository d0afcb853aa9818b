using DB.Progress;

namespace DB.Events
{
    /// <summary>
    /// A progress flag was set.
    /// </summary>
    public class Common_ProgressChanged : GameEvent
    {
        public readonly ProgressFlag flag;
        public Common_ProgressChanged(ProgressFlag flag)
        {
            this.flag = flag;
        }
    }
}

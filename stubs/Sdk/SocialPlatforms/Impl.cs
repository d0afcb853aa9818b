// Stand-in for Unity's UnityEngine.SocialPlatforms.Impl.Achievement (a plain achievement record).
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
    public class Achievement : IAchievement
    {
        private readonly Action<Achievement, Action<bool>> reporter;

        public Achievement(string id, double percentCompleted, bool hidden, DateTime lastReportedDate)
        {
            this.id = id;
            this.percentCompleted = percentCompleted;
            this.hidden = hidden;
            this.lastReportedDate = lastReportedDate;
        }

        internal Achievement(string id, double percentCompleted, DateTime lastReportedDate, Action<Achievement, Action<bool>> reporter)
            : this(id, percentCompleted, false, lastReportedDate)
        {
            this.reporter = reporter;
        }

        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool hidden { get; private set; }
        public DateTime lastReportedDate { get; private set; }

        public bool completed
        {
            get { return percentCompleted >= 100.0; }
        }

        /// <summary>Sends percentCompleted to the platform the achievement came from; false when it came from none.</summary>
        public void ReportProgress(Action<bool> callback)
        {
            if (reporter != null)
            {
                reporter(this, callback);
                return;
            }
            if (callback != null)
                callback(false);
        }

        public override string ToString()
        {
            return id + " - " + percentCompleted + " - " + completed;
        }
    }
}

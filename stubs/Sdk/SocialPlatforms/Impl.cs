// Stand-in for Unity's UnityEngine.SocialPlatforms.Impl.Achievement (a plain achievement record).
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
    public class Achievement : IAchievement
    {
        public Achievement(string id, double percentCompleted, bool hidden, DateTime lastReportedDate)
        {
            this.id = id;
            this.percentCompleted = percentCompleted;
            this.hidden = hidden;
            this.lastReportedDate = lastReportedDate;
        }

        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool hidden { get; private set; }
        public DateTime lastReportedDate { get; private set; }

        /// <summary>
        /// Derived from percentCompleted here; Unity's Achievement stores completed separately,
        /// taken by its constructor.
        /// </summary>
        public bool completed
        {
            get { return percentCompleted >= 100.0; }
        }

        public override string ToString()
        {
            return id + " - " + percentCompleted + " - " + completed;
        }
    }
}

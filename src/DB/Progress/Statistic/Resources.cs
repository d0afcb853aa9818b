using System.Collections.Generic;
using System.Text;
using DB.Events;
using LanteTra.Common;

namespace DB.Progress.Statistic
{
    /// <summary>
    /// Resource statistics: how many craft resources the player has received and spent in all,
    /// counted from the resource change events. Saved under the short keys add and spt.
    /// </summary>
    public class Resources
    {
        public int received { get; private set; }
        public int spent { get; private set; }

        public void Load(Dictionary<string, object> json)
        {
            received = json.GetInt("add", 0);
            spent = json.GetInt("spt", 0);
        }

        /// <summary>
        /// Writes bare fields without braces; the caller wraps them.
        /// </summary>
        public void Save(StringBuilder stream)
        {
            stream.Append("\"add\":").Append(received);
            stream.Append(",\"spt\":").Append(spent);
        }

        public void BindEvents()
        {
            Manager.onResource_CountChanged -= ResourceCountChanged;
            Manager.onResource_CountChanged += ResourceCountChanged;
        }

        public void UnbindEvents()
        {
            Manager.onResource_CountChanged -= ResourceCountChanged;
        }

        void ResourceCountChanged(Resource_CountChanging evnt)
        {
            if (evnt.delta > 0)
            {
                received += evnt.delta;
                Statistics.ValueChanged(StatisticPartition.resource, StatisticValues.resource_add);
            }
            else
                spent -= evnt.delta;
        }
    }
}

/*
 * Becomes reached after three immovable-upgrade events, and the count is saved as "progress". Init
 * subscribes to the upgrade event only while the achievement is unreached, and OnReach
 * unsubscribes, so counting stops once the goal is met. Example: a save with progress 2 subscribes
 * on load, and the next upgrade makes it 3 and marks it reached.
 */
using LanteTra;
using LanteTra.Common;
using LanteTra.UI;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DB.Progress.Achivements
{
    public class TestAchivements : Achivement
    {
        int upgradesCount;

        public TestAchivements() : base(AchivementId.test_1)
        {

        }

        protected override void Init()
        {
            base.Init();
            if (_reached == false)
                DB.Events.Manager.onImmovableUpgrade += OnUpgrade;
        }

        private void OnUpgrade(DB.Events.Immovable_Upgrade immovable)
        {
            upgradesCount++;

            if (upgradesCount >= 3)
                OnReach();
        }

        protected override void OnReach()
        {
            base.OnReach();
            DB.Events.Manager.onImmovableUpgrade -= OnUpgrade;
        }

        protected override void ParceJSON(Dictionary<string, object> root)
        {
            base.ParceJSON(root);
            upgradesCount = root.GetInt("progress", 0);
        }

        protected override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            stream.Append(",\"progress\":").Append(upgradesCount);
        }
    }
}

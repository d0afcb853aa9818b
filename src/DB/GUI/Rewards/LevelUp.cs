using System;
using System.Collections.Generic;
using DB.Progress;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Rewards
{
    /// <summary>
    /// The level-up screen queued first among the reward screens: it names the new level and the
    /// rewards that come with it, and gives those rewards when it is shown (once). A tap goes on.
    /// </summary>
    public class LevelUp : DB.Activty.RewardAction
    {
        readonly int level;
        readonly List<ProgressReward> rewards;
        Element holder;
        bool applied;

        public LevelUp(int level, List<ProgressReward> rewards) : base()
        {
            this.level = level;
            this.rewards = rewards ?? new List<ProgressReward>();
        }

        /// <summary>
        /// Gives the level's rewards; a second call does nothing.
        /// </summary>
        public void ApplayRewards()
        {
            if (applied)
                return;
            applied = true;
            foreach (ProgressReward reward in rewards)
                reward.ApplayReward();
        }

        protected override void Execute(Action onComplited, Element parentElement)
        {
            base.Execute(onComplited, parentElement);
            ApplayRewards();

            holder = new Rect()
                .Style("width:100%;height:100%;z-index:30;")
                .AppendTo(parentElement);
            new Label(new ScreenHeight(0.1f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                .SetText(Localization.GetFormatetString("levelUp.title", level))
                .Style("width:100%;height:0.1sh;top:0.25sh;")
                .AppendTo(holder);
            for (int i = 0; i < rewards.Count; i++)
            {
                new Label(new ScreenHeight(0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                    .SetText(rewards[i].hintText + " x" + rewards[i].count)
                    .Style("width:100%;height:0.05sh;top:" + (0.4f + i * 0.06f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;")
                    .AppendTo(holder);
            }
            parentElement.onTap += ParentTap;
        }

        void ParentTap(Element sender, LanteTra.UI.Event evnt)
        {
            sender.onTap -= ParentTap;
            if (holder != null)
            {
                holder.Remove();
                holder = null;
            }
            Complited();
        }
    }
}

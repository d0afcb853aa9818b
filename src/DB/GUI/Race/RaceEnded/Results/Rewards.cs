using System;
using DB.Progress;
using DB.Race;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Race.RaceEnded.Results
{
    /// <summary>
    /// The race pay screen: the player gets the activity's win (or loose) silver and experience,
    /// changed by the player's perks (RewardProcessing) and boosters (FinalRewardProcessing
    /// multiplies the silver). The pay is applied once, when the screen is first shown; a tap goes
    /// on to the next reward screen.
    /// </summary>
    public class Rewards : DB.Activty.RewardAction
    {
        readonly DB.Race.Race race;
        Element holder;
        bool applied;

        public Rewards(DB.Race.Race race) : base()
        {
            this.race = race;
        }

        /// <summary>
        /// Silver and experience paid, known once the screen was shown.
        /// </summary>
        public int silver { get; private set; }
        public int expa { get; private set; }

        /// <summary>
        /// Works out and gives the pay; a second call does nothing.
        /// </summary>
        public void Apply()
        {
            if (applied)
                return;
            applied = true;

            RaceMember player = race.playerControllMember;
            bool win = player != null && player.progress.winner;
            DB.Activty.Activity activity = race.activity;

            RewardItem item = new RewardItem("race", "race.reward.race",
                win ? activity.winMoney : activity.looseMoney,
                win ? activity.winExpa : activity.looseExpa);
            float multiplier = 1f;
            if (player != null)
            {
                player.RewardProcessing(ref item);
                player.FinalRewardProcessing(ref multiplier);
            }

            silver = Math.Max(0, (int)(item.money * multiplier + 0.5f));
            expa = Math.Max(0, item.expa);

            if (silver > 0)
                PlayerState.AddSilver(silver, CurrencyStream.unknown_In);
            if (expa > 0)
                PlayerState.AddExperiance(expa);
            GameProgress.Save();
            DB.Events.Manager.Race_RewardApplayed(race, silver);
        }

        protected override void Execute(Action onComplited, Element parentElement)
        {
            base.Execute(onComplited, parentElement);
            Apply();

            holder = new Rect()
                .Style("width:100%;height:100%;z-index:20;")
                .AppendTo(parentElement);
            new Label(new ScreenHeight(0.08f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                .SetText("+" + silver.ToString(Helpers.numberFormat) + " " + Localization.GetString("card.type.silver"))
                .Style("width:100%;height:0.08sh;top:0.35sh;")
                .AppendTo(holder);
            new Label(new ScreenHeight(0.06f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                .SetText("+" + expa.ToString(Helpers.numberFormat) + " XP")
                .Style("width:100%;height:0.06sh;top:0.47sh;")
                .AppendTo(holder);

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

// using DB.Device; (no such namespace in this version)
// using DB.Sound.Menu; (no such namespace in this version)
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Race.RaceEnded
{
    /// <summary>
    /// Builds the end-of-race screen and queues its reward screens. A screenshot of the 3D view is
    /// used as a frozen backdrop, and a tiled background container is laid over it. The race result
    /// screen is always queued. The money reward screen is queued only when `winMoney` is not
    /// `int.MinValue`. The extra reward and card screens are queued only when the first member won.
    /// `Remove` is passed to `ExecuteRewards` as the callback for when the rewards are done.
    /// </summary>
    public class RaceResults
    {
        LanteTra.UI.TileTextureRect container;
        DB.Race.Race race;

        public RaceResults(DB.Race.Race race)
        {
            // Paired with `UnlockTemporary("raceEnding")` in `Remove`.
            LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/raceEnding/", "raceEnding");

            this.race = race;

            // Only the first member's result decides whether the win-only rewards are added.
            var isWin = this.race.members[0].progress.winner;

            // Must run before `AddCardScreen`, because the card screens receive `container`, which
            // is unset until here.
            CreateBaseGUI();
            Activty.RewardAction.EnableRewards();           

            Activty.RewardAction.EnqueueRewards(new Results.RaceResult(race));
            // `int.MinValue` marks a race with no money reward.
            if (race.activity.winMoney != int.MinValue)
                Activty.RewardAction.EnqueueRewards(new Results.Rewards(race));
            if (isWin)
            {
                if (this.race.activity.addRewardInfo.id != 0)
                    AddAditionReward();

                if (this.race.activity.rewards != null)
                    AddCardScreen();
            }

            Activty.RewardAction.ExecuteRewards(container, Remove);
        }

        void CreateBaseGUI()
        {
            new TopBar.TopBar(race.environment, true);

            // Rendering stops here, so the captured texture stands in for the 3D view.
            var screenCapture = LanteTra.UI.GUI.active.camera3d.CaptureScreenAndStopRendering(0); //голимый захват скрина.

            new TexturedRect()
                .SetTexture(screenCapture)
                .Style("width:100%;height:100%;z-index:1;pixel-correction:1;")
                .SetName("_cameraScreen")
                .AppendToRoot()
                .Render_Correction(RMode_Correction.saturation)
                .SetAlphaSmoothStep(-1, -1);

            container = new TileTextureRect();

            var atlas = Atlas.Get("hexoMenu");
            var bg = atlas["background"];

            // The tile is 40 wide and keeps the sprite's aspect ratio. For example, a sprite 100
            // wide and 200 high gives 40 × 200 / 100 = 80.
            container
                .SetTexture(bg.texture, bg.uv, new Vector2(40, 40 * bg.height.value / bg.width.value), Vector2.zero)
                .Style("width:100%;height:100%;z-index:10;")
                .AppendToRoot();
        }

        void AddAditionReward()
        {
            var reward = Activty.RewardAction.Create(race.activity.addRewardInfo);

            Activty.RewardAction.EnqueueRewards(reward);
        }

        void AddCardScreen()
        {
            // Random rewards go to a screen that also gets the first member.
            if (race.activity.cardsAreRandom)
                Activty.RewardAction.EnqueueRewards(new RandomCardScreen(container, race.activity.rewards, race.members[0]));
            else
                Activty.RewardAction.EnqueueRewards(new AllCardScreen(container, race.activity.rewards));
        }

        public void Remove()
        {
            Helpers.PlayClickSound(SoundActionID.escapeButton);
            LanteTra.Environment.PopEnvironment();
            MusicManager.correntVolume = 0.2f;
            MusicManager.Play("garage_1");
            Activty.RewardAction.DesableRewards();

            Atlas.UnlockTemporary("raceEnding");
        }
    }
}

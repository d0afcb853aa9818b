/*
 * Garage corner widget for the free chest. While the cooldown is zero it shows an open chest with
 * a scrolling flare; otherwise it shows a closed chest with an hh:mm:ss countdown refreshed from
 * Update. Tapping a ready chest opens a free chest and restarts the cooldown, and the chest state
 * event switches the visuals between ready and waiting. The widget stays hidden until the
 * freeChestAvailable progress flag is set, and Disable and Enable slide it out and in as the
 * garage menu deactivates and activates. Remove detaches its static event handlers.
 */
using LanteTra;
using LanteTra.UI;
using DB.Chest;
using DB.Events;
using DB.Progress;
using DB.Global;
using DB.GUI.NewIcons;
// using DB.Achievement; (no such namespace in this version)
using DB.GUI.Controllers;
using LanteTra.UI.Animations;

namespace DB.GUI.Garage
{
    public class FreeChest : LanteTra.UI.Rect
    {
        LanteTra.UI.TexturedRect chestRect;
        LanteTra.UI.Atlas garageAtlas;
        LanteTra.UI.Label label;

        /// <summary>
        /// True while the chest is open; Update skips the countdown while it is set.
        /// </summary>
        bool chestReady;
        /// <summary>
        /// False until the progress flag is set; while false, Disable and Enable do nothing, so
        /// menu toggles cannot reveal a locked widget.
        /// </summary>
        bool freeChestAvailable;

        public FreeChest()
        {
            this.Style("width:0.2026sh;height:0.19sh;top:0.27sh;right:0.0302sh;")
                .AppendToRoot();
            garageAtlas = Atlas.Get("garage");

            chestRect = new TexturedRect()
                .Style("center:0px;top:0.0sh;")
                .AppendTo(this) as TexturedRect;

            label = new Label(
                    new Unit(0.047f, SUnit.screenHeight),
                    LanteTra.UI.Font.TextAlign.center,
                    LanteTra.UI.Font.TextVAlign.top,
                null)
                .SDF_Effect_Stroke(UnityEngine.Color.black, 0.5f, 0.1f)
                .SetColorFilling(UnityEngine.Color.white, new UnityEngine.Color(0.55f, 0.75f, 0.98f), LanteTra.UI.Font.FontColorFilling.verticalGradient)
                .Style("width:100%;height:0.06sh;bottom:0.025sh;z-index:5;")
                .AppendTo(this) as Label;

            // Motion-masked texture whose offset Update scrolls; it is shown only while the chest
            // is ready.
            flareTexture = new TexturedRect()
                .SetTexture(UnityEngine.Resources.Load<UnityEngine.Texture2D>("texture/gui/flow/free_chest_ready_source"))
                .Render_Mask(RMode_Mask.motion)
                .SetMotionTexture(UnityEngine.Resources.Load<UnityEngine.Texture2D>("texture/gui/flow/free_chest_ready_flow"))
                .Style("width:0.24sh;height:0.12sh;top:-0.03sh;left:-0.02sh;z-index:10;")
                .SetOuter(true)
                .AppendTo(this) as TexturedRect;

            // The initial look is read directly from the cooldown instead of waiting for a state
            // event.
            if (DB.Chest.Chest.GetFreeCooldown() == 0)
            {
                chestRect.SetSprite(garageAtlas["chest.opend"]);
                label.Hide();
                chestReady = true;
            }
            else
            {
                chestRect.SetSprite(garageAtlas["chest.closed"]);
                // Left empty here; the first Update with a nonzero cooldown writes the countdown.
                label.SetText(string.Empty);
                flareTexture.Hide();
            }

            this.onTap += Tap;
            Manager.onChest_FreeChanged += FreeChestStateChanged;

            freeChestAvailable = true;

            // Without the flag, the widget hides itself and listens for progress changes;
            // ProgressFlagChanged reveals it once that flag arrives.
            if (!GameProgress.GetFlag(ProgressFlag.freeChestAvailable))
            {
                Manager.onProgressChanged += ProgressFlagChanged;
                Hide();
                freeChestAvailable = false;
            }
        }

        void ProgressFlagChanged(Common_ProgressChanged evnt)
        {
            if (evnt.flag == ProgressFlag.freeChestAvailable)
            {
                Show();
                freeChestAvailable = true;
            }
        }

        public void Disable()
        {
            if (!freeChestAvailable) return;
            // Slides 0.21sh past the right edge, then hides when the animation ends.
            Animate(0.3f, CurvesPrefab.smoothStart, () => Hide(), new Right(-0.21f));
        }

        public void Enable()
        {
            if (!freeChestAvailable) return;
            Show();
            // 0.0302sh matches the right offset set in the constructor style.
            Animate(0.3f, CurvesPrefab.smoothStart, new Right(0.0302f));
        }

        void FreeChestStateChanged(Chests_FreeStateChanged evnt)
        {
            if (evnt.opened)
            {
                chestRect.SetSprite(garageAtlas["chest.opend"]);
                label.Hide();
                chestReady = true;
                flareTexture.Show();
                // A toast is raised only while the widget is not visible and the feature is
                // unlocked, so the player hears of a ready chest on other screens.
                if (!realVisible && freeChestAvailable)
                    ToastMessage.Create(Localization.GetString("chests.free.onReady"), ToastIcon.chests);
            }
            else
            {
                label.Show();
                chestReady = false;
                chestRect.SetSprite(garageAtlas["chest.closed"]);
                flareTexture.Hide();
            }
        }

        void Tap(Element e, Event evnt)
        {
            // Taps while the countdown is running are ignored.
            if (DB.Chest.Chest.GetFreeCooldown() != 0)
                return;

            DB.Chest.Chest.Create(ChestType.free, -1, -1).Open(OpenChestSource.freeChest);
            // The cooldown restarts right after the chest is opened.
            DB.Chest.Chest.ResetCooldown();
            Metrics.LogEvent("chests.free.open");
        }

        TexturedRect flareTexture;

        UnityEngine.Vector2 flareOffset = new UnityEngine.Vector2();
        int lastSecondValue;
        public override void Update()
        {
            base.Update();

            // Scrolls at 0.2 units per second and wraps past 1, so one flare cycle takes about 5
            // seconds.
            flareOffset += new UnityEngine.Vector2(0.0f, UnityEngine.Time.deltaTime * 0.2f);
            if (flareOffset.y > 1.0f)
                flareOffset.y = 0;
            flareTexture.SetMotionOffset(flareOffset);

            if (chestReady)
                return;

            var sec = DB.Chest.Chest.GetFreeCooldown();
            
            // The text is rebuilt only when the whole-second value changes, not every frame.
            if (lastSecondValue == sec) return;
            lastSecondValue = sec;

            // Example: 3725 s gives 1 hour and a remainder of 125, which is 2 minutes and 5
            // seconds, shown as 01:02:05.
            var hours = sec / 3600;
            var minus = sec % 3600;
            var mins = minus / 60;
            var secs = minus % 60;

            label.SetText(string.Format("{0:D2}:{1:D2}:{2:D2}", hours, mins, secs));
        }

        public override void Remove()
        {
            base.Remove();
            Manager.onProgressChanged -= ProgressFlagChanged;
            Manager.onChest_FreeChanged -= FreeChestStateChanged;
        }
    }
}

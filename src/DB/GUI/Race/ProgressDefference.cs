/*
 * Shows a race HUD badge with the distance between the player-controlled member and the opponent
 * along z, using a sign icon and a coloured label. The constructor builds every distance string
 * ahead of time and subscribes to the race's state changes. Once the race enters inProgress, the
 * `ready` flag lets Update pick a cached string by bucketing the absolute gap each frame, and the
 * icon and text fade in when a Timer fires. Reset hides the badge and clears the cached bucket so
 * it can be reused.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using DB.GUI.Global;
using DB.Race;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Race {
    public class ProgressDefference : Rect {
        public ProgressDefference(DB.Race.Race race, Element parent) {
            atlas = Atlas.Get("race");
            Style("center:0px;top:0.075sh;width:0.263sh;height:0.052sh;").AppendTo(parent).SetName("distanceDiff");
            // The cache has three blocks of 100 labels, so Update never formats a string per
            // frame: 0-99 hold hundredths below 1 m, 100-199 hold tenths below 10 m, and 200-299
            // hold whole metres below 100 m. For example, cash[134] is "3.4м".
            cash = new string[301];   // 0-99
            for (int i = 0; i < 100; i++) {
                cash[i] = string.Format("0.{0:00}м", i);
            }
            for (int i = 0; i < 100; i++) {  //100-199 diapasone
                cash[i + 100] = string.Format("{0}.{1}м", i / 10, i % 10);
            }
            for (int i = 0; i < 100; i++) {  //200-299 diapasone
                cash[i + 200] = string.Format("{0}м", i);
            }
            // The icon and text start hidden and only become visible through the fade-in in
            // race_onStateChanged.
            icon = new TexturedRect().SetSprite(atlas["distance_plus"], SpriteSetMode.textureAndSize).AppendTo(this).Hide() as TexturedRect;
            // The green fill matches the plus branch in Update, and lastPlus starts true, so the
            // first positive frame needs no colour swap.
            text = new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.left, Font.TextVAlign.top).SDF_Effect_Stroke(Color.black, 0.15f, 0.1f).
                                    SetColorFilling(new Color(0.572f, 0.85f, 0.192f), Font.FontColorFilling.solid).
                                    SetText("00").Style("width:0.15sh;height:0.05sh;left:0.127sh;top:-0.01sh;color:#fff0;").AppendTo(this).Hide() as Label;
            this.race = race;
            race.onStateChanged += race_onStateChanged;
        }

        /// <summary>
        /// Only the switch into inProgress is handled. `ready` is set at once, so Update refreshes
        /// the text while it is still hidden, and the fade-in waits for the Timer.
        /// </summary>
        private void race_onStateChanged(RaceState pastState, RaceState newState, bool handled) {
            if (newState == RaceState.inProgress) {
                new Timer(1, () => {
                    icon.FadeIn(0.5f);
                    text.FadeIn(0.5f);
                }, "ProgressDefference.race_onStateChanged");
                ready = true;
            }
        }

        /// <summary>
        /// lastIndex is set to -1 so the next Update rewrites the label even if the bucket is
        /// unchanged. lastPlus is kept, so the sprite and colour hold the last sign.
        /// </summary>
        public void Reset() {
            lastIndex = -1;
            ready = false;
            icon.Hide();
            text.Hide();
        }

        public override void Update() {
            base.Update();
            if (!ready) return;
            // A positive x means the player is ahead along z.
            float x = race.playerControllMember.physic.position.z - race.opponentMember.physic.position.z;
            bool plus = x > 0;
            // The sprite and colour change only when the sign flips; a gap of exactly 0 counts as
            // minus.
            if (plus != lastPlus) {
                lastPlus = plus;
                if (plus) {
                    icon.SetSprite(atlas["distance_plus"], SpriteSetMode.textureAndSize);
                    text.SetColorFilling(new Color(0.572f, 0.85f, 0.192f), Font.FontColorFilling.solid);
                } else {
                    icon.SetSprite(atlas["distance_minus"], SpriteSetMode.textureAndSize);
                    text.SetColorFilling(new Color(0.929f, 0.109f, 0.141f), Font.FontColorFilling.solid);
                }
            }

            // Bucket trace: 0.37 gives index 37 ("0.37м"), 3.46 gives 100 + 34 = 134 ("3.4м"), and
            // 42.9 gives 242 ("42м").
            int index = 0;
            if (x < 0) x = -x;
            if (x < 1) {
                index = (int)(x * 100);
            } else if (x < 10) {
                index = 100 + (int)(x * 10);
            } else if (x < 100) {
                index = 200 + (int)x;
            }

            // SetText runs only when the bucket changes, not on every frame.
            if (lastIndex != index) {
                lastIndex = index;
                text.SetText(cash[lastIndex]);
            }
        }

        string[] cash;
        DB.Race.Race race;
        TexturedRect icon;
        Label text;
        Atlas atlas;
        bool lastPlus = true, ready;
        int lastIndex = -1;

    }
}

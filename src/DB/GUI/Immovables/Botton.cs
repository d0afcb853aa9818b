/*
 * Hexagonal slot button for one immovable, showing its icon, a level badge, a hover highlight, a
 * ready mark and a reward line under the slot. Update polls the immovable once per change of local
 * time and shows either a countdown to the next reward or the reward text, switching between the
 * wait and ready states. Tapping selects the slot and may first collect a ready reward; a shared
 * static field keeps only one slot selected at a time. OnUpgrade is hooked to the immovable's
 * upgrade event and unhooked in Remove.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using DB.GUI.Controllers;
using DB.Immovables;

namespace DB.GUI.Immovables
{
    public class Botton : LanteTra.UI.Rect
    {
		private TexturedRect backGround;
        private TexturedRect levelTexture;
        private TexturedRect iconTexture;
        private TexturedRect hoverBG;
        private TexturedRect readyMark;
        private Immovable immovable;
        private Element rewardHolder;
        private Label rewardLabel;

        /// <summary>
        /// The field is shared by all slots, so selecting one can deselect the previous one; a
        /// previous slot that has been removed is skipped.
        /// </summary>
        private static Botton selected;
        State state;
        /// <summary>
        /// lastTextHash stops the label from being re-set while the reward text is unchanged.
        /// lastTime holds the last processed local time and is zeroed on entering wait.
        /// </summary>
        int lastTextHash;
        int lastTime;

        static System.Action<LanteTra.UI.Font.TextEmbed> bev;

        public Botton(DB.Immovables.Immovable immovable)
        {
            Style("width:0.2078sh;height:0.1631sh;");
            Atlas atlas = ImmovableGUI.atlas;
            int level = immovable.currentLevel;

            // Only the background receives finger events, using a horizontal hexagon hit test; the
            // overlays ignore events.
            this.backGround = new TexturedRect().SetSprite(atlas["slot.back.normal"], SpriteSetMode.textureAndSize, 0, 0).Style("top:0px;left:0px;z-index:1;").AppendTo(this).SetTestPointType(Element.PointTestType.horizotnalHexogon) as TexturedRect;
            this.levelTexture = new TexturedRect().SetSprite(atlas["level."+level], SpriteSetMode.textureAndSize, 0, 0).Style("top:0px;right:0px;").AppendTo(this).IgnoreEvents(true) as TexturedRect;
            this.iconTexture = new TexturedRect().SetSprite(atlas[immovable.icon], SpriteSetMode.textureAndSize, 0, 0).Style("center:0px;middle:0px;color:#8ed6f3;z-index:5;").AppendTo(backGround) as TexturedRect;
            this.hoverBG = new TexturedRect().SetSprite(atlas["slot.back.hover"], SpriteSetMode.textureAndSize, 0, 0).Style("top:0px;left:0px;z-index:3;color:#fff7;").AppendTo(this).Hide().IgnoreEvents(true) as TexturedRect;
            this.readyMark = new TexturedRect().SetSprite(atlas["slot.readyMark"], SpriteSetMode.textureAndSize, 0, 0).Style("top:0.004sh;left:0.03sh;z-index:3;").AppendTo(this).Hide().IgnoreEvents(true) as TexturedRect;
            this.rewardHolder = new LanteTra.UI.Rect().Style("width:0.19sh;height:0.05sh;left:0.01sh;top:0.17sh;color:#fff2;").IgnoreEvents(true).SetOuter(true).AppendTo(this);
            this.rewardLabel = new Label(0.04f.sh(), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top).SetEmbedProcess(Helpers.DescIconDrow_ImmovableIcon).Style("width:100%;height:100%;").AppendTo(this.rewardHolder) as Label;

            // An unbought slot (level 0) hides its level badge. If it also cannot be bought, its
            // background is desaturated and its icon greyed.
            if (level == 0)
            {
                levelTexture.Hide();
                if (!immovable.CheckBuyAbility())
                {
                    backGround.Render_Correction(RMode_Correction.saturation).saturation = 0f;
                    iconTexture.color = new Color(0.5f, 0.5f, 0.5f);
                }
            }

            this.immovable = immovable;
            backGround
                .OnFingerOver(FingerOver)
                .OnFingerOut(FingerOut)
                .OnFingerUp(FingerUp);
            immovable.onUppgrade += OnUpgrade;
            state = State.undef;
        }

        void OnUpgrade(Immovable immovable)
        {
            Atlas atlas = ImmovableGUI.atlas;
            int level = immovable.currentLevel;
            int previousLevel = level - 1;

            // From level 2 up, the badge blinks between the previous and new level sprites. At
            // level 1 the badge was hidden at level 0, so it is shown and blinked on and off
            // instead. The steps use delays 0.2, 0.2, 0.1 and 0.3 and end on the new level.
            if (level > 1)
            {
                ActionSequence seq = new ActionSequence(6);
                levelTexture.SetSprite(atlas["level." + level], SpriteSetMode.textureAndSize, 0, 0);
                seq.Add(0.2f, () => levelTexture.SetSprite(atlas["level." + previousLevel], SpriteSetMode.textureAndSize, 0, 0));
                seq.Add(0.2f, () => levelTexture.SetSprite(atlas["level." + level], SpriteSetMode.textureAndSize, 0, 0));
                seq.Add(0.1f, () => levelTexture.SetSprite(atlas["level." + previousLevel], SpriteSetMode.textureAndSize, 0, 0));
                seq.Add(0.3f, () => levelTexture.SetSprite(atlas["level." + level], SpriteSetMode.textureAndSize, 0, 0));
            }
            else
            {
                ActionSequence seq = new ActionSequence(6);
                levelTexture.SetSprite(atlas["level." + level], SpriteSetMode.textureAndSize, 0, 0);
                levelTexture.Show();
                seq.Add(0.2f, () => levelTexture.Hide());
                seq.Add(0.2f, () => levelTexture.Show());
                seq.Add(0.1f, () => levelTexture.Hide());
                seq.Add(0.3f, () => levelTexture.Show());
            }
        }

        public void Select()
        {
            // A reward is taken only when the immovable is ready and Update has run since lastTime
            // was last zeroed. Entering wait clears the mark and label and zeroes lastTime, so the
            // next Update redraws.
            if (immovable.ready && lastTime != 0)
            {
                immovable.TakeReward();
                SetState(State.wait);
            }

            if (selected != null && !selected.removed)
            {
                // Tapping the slot that is already selected stops here, after any reward
                // collection, without notifying the environment again.
                if (selected == this) return;
                selected.Deselect();
            }
            selected = this;

            Atlas atlas = ImmovableGUI.atlas;
            iconTexture.color = new Color(1f, 1f, 1f);
            backGround.SetSprite(atlas["slot.back.selected"], SpriteSetMode.textureAndSize, 0, 0);

            DB.Environments.Immovable.current.SelectImmovable(this.immovable);
        }

        void Deselect()
        {
            Atlas atlas = ImmovableGUI.atlas;
            // Restores the unselected look. A buyable slot gets the normal background and a light
            // blue tint close to the constructor's #8ed6f3; one that cannot be bought gets the
            // locked background and a grey icon.
            if (immovable.CheckBuyAbility())
            {
                backGround.SetSprite(atlas["slot.back.normal"], SpriteSetMode.textureAndSize, 0, 0);
                iconTexture.color = new Color(0.55f, 0.83f, 0.91f);
            }
            else
            {
                backGround.SetSprite(atlas["slot.back.locked"], SpriteSetMode.textureAndSize, 0, 0);
                iconTexture.color = new Color(0.5f, 0.5f, 0.5f);
            }
        }

        void FingerOver(Element s, LanteTra.UI.Event evnt)
        {
            // The selected slot gets no hover highlight, while FingerOut fades the highlight in
            // every case.
            if (selected == this) return;
            hoverBG.FadeIn(0.15f);
        }

        void FingerOut(Element s, LanteTra.UI.Event evnt)
        {
            hoverBG.FadeOut(0.3f);
        }

        void FingerUp(Element s, LanteTra.UI.Event evnt)
        {
            Select();
        }

        public override void Remove()
        {
            base.Remove();
            immovable.onUppgrade -= OnUpgrade;
        }

        void SetState(State state)
        {
            this.state = state;
            switch (state)
            {
                case State.wait:
                    readyMark.Hide();
                    rewardLabel.Empty();
                    lastTextHash = 0;
                    lastTime = 0;
                    break;
                case State.ready:
                    readyMark.Show();
                    break;
            }
        }

        public override void Update()
        {
            base.Update();
            // The rest of the body runs at most once per distinct localTime value, and slots at
            // level 0 show no reward line.
            if (lastTime == LanteTra.Application.localTime) return;
            lastTime = LanteTra.Application.localTime;

            if (immovable.currentLevel <= 0) return;

            if (immovable.ready)
            {
                string text = immovable.GetRevardString();
                int textHash = text.GetHashCode();
                if (textHash == lastTextHash)
                    return;
                lastTextHash = textHash;
                rewardLabel.SetText(text, false);
                if (state != State.ready)
                {
                    SetState(State.ready);
                }
            }
            else
            {
                // The seconds left are split into hours, minutes and seconds: 3725 gives 1 hour,
                // remainder 125, then 2 minutes and 5 seconds, shown as "01:02:05".
                int timeLeft = immovable.nextReward - LanteTra.Application.localTime;
                int hour = timeLeft / 3600;
                int restSec = timeLeft % 3600;
                int min = restSec / 60;
                int sec = restSec % 60;
                rewardLabel.SetText(string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec), false);
                if (state != State.wait)
                {
                    SetState(State.wait);
                }
            }
        }

        enum State { wait, ready, undef }
    }
}

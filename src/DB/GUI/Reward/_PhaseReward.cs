/*
 * Builds one reward slot of a phased event and keeps it in step with that phase's reward state.
 * The constructor lays out a blob showing the target step, a connector, a panel holding the icon,
 * the amount text and a taken mark, and a hidden take label. It then applies the current state and
 * subscribes to state changes; Remove unsubscribes. Subclasses fill the amount and icon, and
 * CreateElement picks the subclass from the reward's runtime type. Tapping a ready slot calls Take
 * on the phase.
 */
using System.Collections.Generic;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Event = LanteTra.UI.Event;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Reward
{

    public abstract class _PhaseReward : Rect
    {
        protected TexturedRect icon;
        protected Label descLabel;

        private TexturedRect blob;
        private TexturedRect connector;
        private TexturedRect taked;
        private Panel holder;
        private Label countLabel;
        private Label takeLabel;
        private Activty.Events.EventPhaseState phaseData;
        Atlas atlasMap;

        public _PhaseReward(Activty.Events.EventPhaseState phaseData)
        {
            this.phaseData = phaseData;
            Style("width:.1815sh;height:.2835sh;color:#fff1;z-index:10;");
            atlasMap = Atlas.Get("cityMap");

            // Blob, connector, holder and icon start with color #fff0 and keep it until Appear
            // animates them to Color.white.
            blob = new TexturedRect().Style("center:0px;bottom:0px;color:#fff0;").AppendTo(this) as TexturedRect;
            connector = new TexturedRect().Style("center:0px;bottom:.0592sh;color:#fff0;").AppendTo(this) as TexturedRect;

            holder = new Panel(new ScreenHeight(.0289f))
               .Style("z-index:5;width:.1710sh;height:.1789sh;center:0px;bottom:.067sh;color:#fff0;")
               .AppendTo(this) as Panel;



            countLabel = new Label(new ScreenHeight(.04f), Font.TextAlign.center, Font.TextVAlign.top)
              .SetText(phaseData.targetStep.ToString())
                .Style($"width:100%;height:100%;top:.003sh;")
                .AppendTo(blob) as Label;

            // Hidden at first; ChangeSlotState fades it in only in the ready state.
            takeLabel = new Label(new ScreenHeight(.04f), Font.TextAlign.center, Font.TextVAlign.top)
                .SetText(Localization.GetString("raceWindow.phase.takeReward"))
                .SDF_Effect_DropShadow(new Color(182f / 255f, 249f / 255f, 1, .31f), .1f, .33f, Vector2.zero)
                .SetColorFilling(Color.white, new Color(.55f, .75f, .98f), Font.FontColorFilling.verticalGradient)
                .Style($"width:100%;height:.05sh;top:.003sh;")
              .Hide()
                .AppendTo(this) as Label;


            // Stays hidden until SetIcon or a subclass sets its image and calls Show.
            icon = new TexturedRect()
              .Style(string.Empty)
              .AppendTo(holder).Style("center:0px;middle:-.02sh;color:#fff0;")
              .Hide() as TexturedRect;

            descLabel = new Label(new Unit(.035f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
                .SDF_Effect_Stroke(new Color(64 / 255f, 81 / 255f, 96 / 255f), .5f, .25f)
                .Style($"width:100%;bottom:.006sh;height:.055sh;color:#7eeae1;")
               .Hide()
                .AppendTo(holder) as Label;


            taked = new TexturedRect()
                .SetSprite(atlasMap["window.phased.slot.taked"], SpriteSetMode.textureAndSize)
                .Style($"center:0px;middle:0px;z-index:10;")
                .Hide()
                .AppendTo(holder) as TexturedRect;

            // The initial state is applied before subscribing, so the slot is right even if the
            // state never changes.
            ChangeSlotState(phaseData.state);
            phaseData.onStateChanged += RewardStateChanged;
            onTap += RewardSlot_onTap;
        }

        /// <summary>
        /// Called from the window's opening sequence. countLabel, takeLabel and taked are not
        /// touched here, so their visibility comes only from ChangeSlotState.
        /// </summary>
        public void Appear()
        {
            blob.Animate(.2f, new Animations.Color(Color.white));
            connector.Animate(.2f, new Animations.Color(Color.white));
            holder.Animate(.2f, new Animations.Color(Color.white));
            icon.Animate(.2f, new Animations.Color(Color.white));
            descLabel.FadeIn(.2f);
        }

        /// <summary>
        /// Taps do nothing unless the reward is ready.
        /// </summary>
        void RewardSlot_onTap(Element pSender, Event pEvent)
        {
            if (phaseData.state == Activty.Events.RewardState.ready)
            {
                Debug.Log("Click on take!");
                phaseData.Take();
            }
        }

        /// <summary>
        /// ready and taked share the ready connector and back. taked hides the count and take label
        /// and fades in the mark, while ready shows both and hides the mark. blocked uses the
        /// normal sprites and hides only the take label, leaving countLabel and the mark as they
        /// are. Any other state changes nothing.
        /// </summary>
        void ChangeSlotState(Activty.Events.RewardState rewardState)
        {
            switch (rewardState)
            {
                case Activty.Events.RewardState.blocked:
                    blob.SetSprite(atlasMap["window.phased.slot.blob.normal"], SpriteSetMode.textureAndSize);
                    connector.SetSprite(atlasMap["window.phased.slot.connector.normal"], SpriteSetMode.textureAndSize);
                    holder.SetSprite(atlasMap["window.phased.slot.back.normal"], 22);
                    takeLabel.Hide();
                    break;

                case Activty.Events.RewardState.ready:
                case Activty.Events.RewardState.taked:
                    connector.SetSprite(atlasMap["window.phased.slot.connector.ready"], SpriteSetMode.textureAndSize);
                    holder.SetSprite(atlasMap["window.phased.slot.back.ready"], 22);
                    if (rewardState == Activty.Events.RewardState.taked)
                    {
                        countLabel.Hide();
                        takeLabel.Hide();
                        taked.FadeIn(.2f);
                        blob.SetSprite(atlasMap["window.phased.slot.blob.taked"], SpriteSetMode.textureAndSize);
                    }
                    else
                    {
                        countLabel.Show();
                        takeLabel.FadeIn(.2f);
                        taked.Hide();
                        blob.SetSprite(atlasMap["window.phased.slot.blob.ready"], SpriteSetMode.textureAndSize);
                    }
                    break;

            }
        }

        void CreateContentIcon()
        {

        }

        /// <summary>
        /// The texture arrives through a callback, so the icon appears later. If the slot was
        /// removed in the meantime or the texture is missing, the callback does nothing and the
        /// icon stays hidden.
        /// </summary>
        protected void SetIcon(string assetName, string textureName)
        {
            BundleManager.GetBundle(assetName, (bundle) =>
            {
                if (removed) return;
                var texture = bundle.GetObjectOrNull<Texture>(textureName);
                if (texture == null)
                {
                    return;
                }

                icon.SetTexture(texture).Show();
                // Pixels scale by .9/760 screen heights: a 152-pixel-wide texture becomes 152 /
                // 760 * .9 = .18sh wide.
                icon.width = new Unit(texture.width / 760f * .9f, LanteTra.UI.SUnit.screenHeight);
                icon.height = new Unit(texture.height / 760f * .9f, LanteTra.UI.SUnit.screenHeight);
            });
        }

        void RewardStateChanged(Activty.Events.EventPhaseState reward)
        {
            ChangeSlotState(reward.state);
        }

        /// <summary>
        /// Base removal runs first, then the handler is detached so state changes no longer reach
        /// this slot.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            phaseData.onStateChanged -= RewardStateChanged;
        }

        #region staic

        /// <summary>
        /// Tests the reward's runtime type in this order, and the first match wins; a reward of any
        /// other type gets a MoneyPhaseReward.
        /// </summary>
        public static _PhaseReward CreateElement(Activty.Events.EventPhaseState phaseData)
        {
            if (phaseData.reward is Progress.Rewards.Money) return new MoneyPhaseReward(phaseData);
            if (phaseData.reward is Progress.Rewards.Gold) return new GoldPhaseReward(phaseData);
            if (phaseData.reward is Progress.Rewards.Resources) return new ResourcesPhaseReward(phaseData);
            if (phaseData.reward is Progress.Rewards.ChipsReward) return new ChipsPhaseReward(phaseData);
            if (phaseData.reward is Progress.Rewards.Fuel) return new FuelPhaseReward(phaseData);
            if (phaseData.reward is Progress.Rewards.CollectionItemCardReward) return new CollectionItemPhaseReward(phaseData);
            if (phaseData.reward is Progress.Rewards.Chest) return new ChestPhaseReward(phaseData);

            return new MoneyPhaseReward(phaseData);
        }
        #endregion
    }
}

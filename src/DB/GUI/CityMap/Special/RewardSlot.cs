/*
 * Draws one reward step of a phased event on the city map and keeps its look in step with an
 * EventPhaseState. The constructor builds the blob, connector, holder panel, labels and icons, all
 * transparent or hidden. It then applies the current state once and subscribes to the state's
 * onStateChanged, so later changes redraw the slot. Appear fades the parts in to white. Tapping
 * takes the reward only while the state is ready, and Remove drops the subscription.
 */
using DB.Activty.Events;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace DB.GUI.CityMap.Special
{
    public class RewardSlot : LanteTra.UI.Rect
    {
        private TexturedRect blob;
        private TexturedRect connector;
        private TexturedRect icon;
        private TexturedRect taked;

        private Panel holder;

		private Label countLabel;
        private Label takeLabel;
        private Label descLabel;

        /// <summary>
        /// Shared with whatever raises onStateChanged; this slot reads its state and targetStep and
        /// calls Take on it.
        /// </summary>
        private EventPhaseState phaseData;
		
        private Atlas atlasMap; 

        public RewardSlot(EventPhaseState phaseData)
        {
            this.phaseData = phaseData;
            

            // The #fff1 color keeps the slot's own rect almost invisible, while the children start
            // at #fff0 and show only once Appear animates them to white.
            Style("width:0.1815sh;height:0.2835sh;color:#fff1;z-index:10;");
			
            atlasMap = Atlas.Get ("cityMap");

            blob = new TexturedRect()
                       .Style("center:0px;bottom:0px;color:#fff0;")
                       .AppendTo(this) as TexturedRect;

            connector = new TexturedRect()
                            .Style("center:0px;bottom:0.0592sh;color:#fff0;")
                            .AppendTo(this) as TexturedRect;

            holder = new Panel(new ScreenHeight (0.0289f))
                            .Style("z-index:5;width:0.1710sh;height:0.1789sh;center:0px;bottom:0.067sh;color:#fff0;")
                            .AppendTo(this) as Panel;


            countLabel = new Label(new ScreenHeight(0.04f), TextAlign.center, TextVAlign.top, null)
                                    .SetText(phaseData.targetStep.ToString(), false)
                                    .Style("width:100%;height:100%;top:0.003sh;")
                                    .AppendTo(blob) as Label;


            takeLabel = new Label(new ScreenHeight(0.04f), TextAlign.center, TextVAlign.top, null)
                                    .SetText(Localization.GetString("raceWindow.phase.takeReward"), false)
		                            .SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f), 0.1f, 0.33f, Vector2.zero)
		                            .SetColorFilling(Color.white, new UnityEngine.Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
                                    .Style("width:100%;height:0.05sh;top:0.003sh;")
		                            .Hide()
		                            .AppendTo(this) as Label;

            icon = new TexturedRect()
                        .Style("")
                        .AppendTo(holder)
                        .Style ("center:0px;middle:-0.02sh;color:#fff0;")
                        .Hide () as TexturedRect;
			

            descLabel = new Label(new Unit(0.035f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null)
                                        .SDF_Effect_Stroke(new Color(0.2509804f, 0.31764707f, 0.3764706f), 0.5f, 0.25f)
				                        .Style("width:100%;bottom:0.006sh;height:0.055sh;color:#7eeae1;")
										.Hide()
										.AppendTo(holder) as Label;

            taked = new TexturedRect()
                            .SetSprite (atlasMap["window.phased.slot.taked"])
                            .Style("center:0px;middle:0px;z-index:10;")
							.Hide()
							.AppendTo(holder) as TexturedRect;



			// Runs before the handler is attached so the slot matches the state it was created
			// with; later states arrive through RewardStateChanged.
			ChangeSlotState(phaseData.state);


            phaseData.onStateChanged += RewardStateChanged;
            onTap += RewardSlot_onTap;
			
			// Called last, after icon and descLabel are parented under holder, so the reward fills
			// controls that are already in place.
			phaseData.reward.SetTexture(icon, descLabel);
        }

        public void Appear()
        {
            // Each part animates over 0.2 seconds to opaque white, the tint that makes it visible.
            blob.Animate(0.2f, new LanteTra.UI.Animations.Color(Color.white));
            connector.Animate(0.2f, new LanteTra.UI.Animations.Color(Color.white));
            holder.Animate(0.2f, new LanteTra.UI.Animations.Color(Color.white));
			icon.Animate(0.2f, new LanteTra.UI.Animations.Color(Color.white));
            descLabel.FadeIn(0.2f);
        }

        void RewardSlot_onTap(Element pSender, LanteTra.UI.Event pEvent)
        {
            // Taps in any state other than ready are ignored.
            if (phaseData.state == RewardState.ready)
            {
                Debug.Log ("Click on take!");
                phaseData.Take ();
            }
        }

        void ChangeSlotState(RewardState rewardState)
        {
            // Ready and taked share the ready connector and holder back, and differ only in the
            // blob sprite and in which of countLabel, takeLabel and taked is shown. Blocked hides
            // takeLabel but leaves countLabel and taked as they were. Any other state changes
            // nothing.
            switch (rewardState)
            {
                case RewardState.blocked:
                    blob.SetSprite (atlasMap["window.phased.slot.blob.normal"]);
                    connector.SetSprite (atlasMap["window.phased.slot.connector.normal"]);
                    holder.SetSprite (atlasMap["window.phased.slot.back.normal"], new Unit(22f));
                    takeLabel.Hide ();
                    break;
                case RewardState.ready:
                case RewardState.taked:

                    connector.SetSprite (atlasMap["window.phased.slot.connector.ready"]);
                    holder.SetSprite (atlasMap["window.phased.slot.back.ready"], new Unit(22f));


                    if (rewardState == RewardState.taked)
                    {
                        countLabel.Hide ();
                        takeLabel.Hide ();
                        taked.FadeIn (0.2f);

                        blob.SetSprite (atlasMap["window.phased.slot.blob.taked"]);
                    }
                    else
                    {
                        countLabel.Show ();

                        takeLabel.FadeIn (0.2f);
                        taked.Hide ();

                        blob.SetSprite (atlasMap["window.phased.slot.blob.ready"]);
                    }

                    break;
                default:
                    break;

            }
        }

        void CreateContentIcon()
        {
            
        }

        void RewardStateChanged(EventPhaseState reward)
        { 
             ChangeSlotState(reward.state);
        }

        public override void Remove()
        {
            base.Remove();
            // The subscription keeps a reference from phaseData back to this slot, so dropping it
            // here stops state changes from reaching a removed slot.
            phaseData.onStateChanged -= RewardStateChanged;

        }
    }
}

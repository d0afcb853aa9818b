/*
 * Draws the premium shop's top bar, which shows the player's silver and gold as an embedded
 * currency icon plus a formatted number, and a button that triggers the environment's escape. Each
 * amount goes through an Incrementor that counts the label toward a new value through its onUpdate
 * callback, while the label briefly flashes green on a gain and red otherwise. The bar subscribes
 * to PlayerState.onStateChange when created, and Remove unsubscribes it and releases both
 * incrementors.
 */
using DB;
using DB.Progress;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
// using LanteTra.UI.Events; (no such namespace in this version)
using Animations = LanteTra.UI.Animations;
using Color = UnityEngine.Color;
using Event = LanteTra.UI.Event;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.PremiumShop
{
    public class ShopTopBar : Rect
    {
        Label goldLabel;
        Label silverLabel;

        /// <summary>
        /// Last amounts seen; new amounts are compared with these to choose the flash colour.
        /// </summary>
        int lastSilver;
		int lastGold;

        /// <summary>
        /// Each counts over 0.3 toward a new amount and reports intermediate values to SetSilver or
        /// SetGold.
        /// </summary>
        Incrementor silverIncrement;
		Incrementor goldIncrement;

        public ShopTopBar()
        {
			Style("width:100%;height:0.0657sh;z-index:100;")
                .AppendToRoot();

            var atlas = Atlas.Get("shop");

            var back = new StretchHorizontal(new ScreenHeight(0.0736f))
				.SetSprite(atlas["topbar.back.left"], new Unit(56))
				.Style("height:100%;width:100%;pixel-correction:0,0.50,0,0#sh;")
				.AppendTo(this);

			var back2 = new StretchHorizontal(new ScreenHeight(0.0736f))
				.SetSprite(atlas["topbar.back.right"], new Unit(56))
				.Style("height:100%;width:0.52sh;right:0.0px;")
				.AppendTo(this);

            new TexturedRect()
                .SetSprite(atlas["topbar.button"], SpriteSetMode.textureAndSize)
                .AppendTo(back)
                .OnFingerUp(delegate (Element s, Event e) {
                    // Closing goes through the environment's escape rather than removing the shop
                    // directly, the same mechanism Shop hooks with PushEscapeAction.
                    Environment.current.Escape(true);
                })
                ;

            // The label is dynamic so its text can change every frame while the incrementor
            // counts; DescIconDrow draws the icon tag at the start of its text.
            silverLabel = new Label(
					new Unit(0.05f, SUnit.screenHeight),
					Font.TextAlign.left,
					Font.TextVAlign.top
				    )
                .MakeDynamic()
                .SDF_Effect_Stroke(Color.black, 0.4f, 0.8f)
                .SDF_SetThreshold(0.06f, 0.5f)
                .SetColorFilling(new Color(0.961f, 0.961f, 0.961f), 
                                    new Color(0.7f, 0.7f, 0.7f), 
                                    Font.FontColorFilling.verticalGradient)
                .SetEmbedProcess(DescIconDrow)
                .Style("width:100%;height:0.09sh;z-index:25;left:0.05sh;top:0.002sh;")
                .AppendTo(back2)
                as Label
                    ;

            goldLabel = new Label(
					new Unit(0.05f, LanteTra.UI.SUnit.screenHeight),
					Font.TextAlign.left,
					Font.TextVAlign.top
				    )
                .MakeDynamic()
                .SDF_Effect_Stroke(Color.black, 0.4f, 0.8f)
                .SDF_SetThreshold(0.06f, 0.5f)
                .SetColorFilling(new Color(0.961f, 0.925f, 0.463f), 
                                            new Color(0.7f, 0.6f, 0.27f), 
                                            Font.FontColorFilling.verticalGradient)
					.SetEmbedProcess(DescIconDrow)
				.Style("width:100%;height:0.09sh;z-index:25;left:0.3sh;top:0.002sh;")
                .AppendTo(back2)
                as Label
                    ;

            silverIncrement = new Incrementor(0.3f);
			goldIncrement = new Incrementor(0.3f);

			// Records the starting amounts and sets the incrementors without animation, so the bar
			// opens showing the current totals at once.
			silverIncrement.SetValue(lastSilver = DB.Progress.PlayerState.silver);
			goldIncrement.SetValue(lastGold = DB.Progress.PlayerState.gold); 

            SetSilver(lastSilver);
            SetGold(lastGold);

            PlayerState.onStateChange += StateChanged;
        }

        void SetSilver(int amount)
        {
            // Guards against a call before the label exists.
            if(silverLabel != null)
                silverLabel.SetText(
					string.Format(Helpers.numberFormat, "<* e=silver.big;> {0:N}", amount)
                    );
        }

        void SetGold(int amount)
        {
            if(goldLabel != null)
                goldLabel.SetText(
					string.Format(Helpers.numberFormat, "<* e=gold.big;> {0:N}", amount)
                    );
        }

        void StateChanged(PlayerState.State state, int delta)
        {
            switch (state)
            {
                case PlayerState.State.silver:
				{
					// The incrementor animates from its current value to the new total and calls
					// SetSilver on each step.
					silverIncrement.SetValueSmooth(PlayerState.silver);
					silverIncrement.onUpdate = SetSilver;
					// Green on a gain, red on any other change. StopAnimation first cancels a
					// flash still running, then the colour fades in over 0.1, holds for 0.2 and
					// returns to white over 0.1.
					if(PlayerState.silver > lastSilver){
						silverLabel.StopAnimation(false);
						silverLabel.Animate(0.1f, new Animations.Color(new Color(0.5f,1,0.5f)))
							.Animate(0.2f, new Delay())
							.Animate(0.1f, new Animations.Color(new Color(1,1,1f)));
					}else{
						silverLabel.StopAnimation(false);
						silverLabel.Animate(0.1f, new Animations.Color(new Color(1,0.5f,0.5f)))
							.Animate(0.2f, new Delay())
							.Animate(0.1f, new Animations.Color(new Color(1,1,1f)));					
					};		
					// Saved so the next change is compared against this total.
					lastSilver = PlayerState.silver;
				}break;
                // Same flow as the silver case, using the gold label and incrementor.
                case PlayerState.State.gold:
                    goldIncrement.SetValueSmooth(PlayerState.gold);
                    goldIncrement.onUpdate = SetGold;
					if(PlayerState.gold > lastGold){
						goldLabel.StopAnimation(false);
						goldLabel.Animate(0.1f, new Animations.Color(new Color(0.5f,1,0.5f)))
							.Animate(0.2f, new Delay())
							.Animate(0.1f, new Animations.Color(new Color(1,1,1f)));
					}else{
						goldLabel.StopAnimation(false);
						goldLabel.Animate(0.1f, new Animations.Color(new Color(1,0.5f,0.5f)))
							.Animate(0.2f, new Delay())
							.Animate(0.1f, new Animations.Color(new Color(1,1,1f)));					
					};						
					lastGold = PlayerState.gold; 
                    break;
            }
        }

        public override void Remove()
        {
            // Unsubscribing first keeps StateChanged from touching the labels of a removed bar.
            PlayerState.onStateChange -= StateChanged;

            goldIncrement.Remove();
            silverIncrement.Remove();
            base.Remove();
        }

        static EventHandler bgx;

        public void DescIconDrow(Font.TextEmbed embed)
        {
            // 1.7 is the icon scale passed to the shared embed renderer.
            Helpers.DescIconDrow_Base(embed, 1.7f);
        }
    }
}

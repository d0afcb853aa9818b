/*
 * A garage-screen icon that pushes the premium offer toolkit onto the garage when tapped. It
 * starts hidden until the boosters-use progress flag is set, listening for progress changes until
 * then. It removes itself once the player's account type becomes anything other than simple.
 * Disable and Enable slide it off and back on screen, but only while it is marked available.
 */
using System;
using DB.GUI.Controllers;
using DB.Progress;
using DB.GUI.Garage;
// using DB.UI.Holder; (no such namespace in this version)
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Lite;
using UnityEngine;
using Object = UnityEngine.Object;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Premium
{
    public class PremiumActivateIcon : LanteTra.UI.Rect
    {
        TexturedRect icon;
        /// <summary>
        /// False while the boosters flag is unset; Disable and Enable return early then, so their
        /// slide animations cannot reveal an icon that should stay hidden.
        /// </summary>
        bool iconAvailable;

        private OwnerGarage garageGui;

        public PremiumActivateIcon(OwnerGarage garageGui)
        {
            this.garageGui = garageGui;

            Style("width:0.2026sh;height:0.18sh;top:0.10sh;right:0.0302sh;");
            this.AppendToRoot();

            Atlas atlas = Atlas.Get("garage");
                        
            icon = new TexturedRect()
                .Style("center:0px;top:0.0sh;")
                .AppendTo(this)
                as TexturedRect;
            icon.SetSprite(atlas["premium.icon"], SpriteSetMode.textureAndSize);
            iconAvailable = true;

            // When the flag is already set, no progress handler is attached and the icon stays
            // visible from the start.
            if (!GameProgress.GetFlag(ProgressFlag.boostersUseAvailable))
            {
                Events.Manager.onProgressChanged+=ProgressFlagChanged;
                this.Hide();
                iconAvailable = false;
            }
			
			PlayerState.onStateChange += PlayerStateChanged;
			
			onTap += TapAction;

        }

        private void PlayerStateChanged(PlayerState.State state, int param)
        {
	        if(state != PlayerState.State.accauntType) return;
	        // Both handlers are detached before Remove so the removed element stops receiving
	        // player-state and progress events.
	        if(PlayerState.accauntType != AccauntType.simple)
	        {
		        PlayerState.onStateChange -= PlayerStateChanged;
		        Events.Manager.onProgressChanged -= ProgressFlagChanged;
		        Remove();
	        }
        }

        private void TapAction(Element pSender, LanteTra.UI.Event pEvent)
        {
            // Taps are ignored while the garage does not allow a toolkit change, so no second
            // toolkit is pushed over one in progress.
            if (!garageGui.allowToolkitChange)
                return;
            
            garageGui.PushToolkit(new PremiumTK(garageGui));
        }
        
        void ProgressFlagChanged( Events.Common_ProgressChanged evnt )
        {
            if( evnt.flag == ProgressFlag.boostersUseAvailable )
            {
                this.Show();
                iconAvailable = true;
            }
        }

        public void Disable()
        {
            if (!iconAvailable)
                return;
            
            // Slides the right edge to -0.18 screen heights over 0.3 seconds and hides the icon
            // once the animation ends.
            Animate(0.3f, () => { this.Hide(); },
                new Animations.Right(-0.18f));
        }

        public void Enable()
        {
            if (!iconAvailable) return;
            this.Show();
            // Shows the icon before animating, then slides it back to 0.0302, the same right
            // offset the constructor's style sets.
            Animate(0.3f, new Animations.Right(0.0302f));
        }
    }
}

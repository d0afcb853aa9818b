/*
 * Builds the strip across the top of the screen, 0.11 screen heights tall, and splits it into
 * left, center and right segments that each receive this bar. Player state changes arrive through
 * a static PlayerState event, subscribed in the constructor and unsubscribed in Remove.
 * StateChanged routes each change to the segment that shows it: expa to the left, silver and gold
 * to the right, fuel to the center. The remaining methods forward mode switches to a segment, or
 * slide the bar or its middle up and back with animations.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using DB;
using DB.GUI;
using DB.Progress;
using UnityEngine;
using Application = LanteTra.Application;
using Color = UnityEngine.Color;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Rect = LanteTra.UI.Rect;
using Environment = LanteTra.Environment;

namespace DB.GUI.TopBar
{
    public class TopBar : Rect
    {
        public readonly Environment environment;

        public Atlas sharedAtlas { get; private set; }

        public Material bakeMaterial { get; private set; }

        private readonly LeftSegment leftSegment;
        private readonly RightSegment rightSegment;
        private readonly CenterSegment centerSegment;

        /// <summary>
        /// The desableShop argument is passed on to the right segment.
        /// </summary>
        public TopBar(Environment environment, bool desableShop = false)
        {
            this.environment = environment;

            // BaseInit runs before the segments are built, so sharedAtlas and bakeMaterial are
            // already set when each segment receives this bar.
            BaseInit();

            leftSegment = new LeftSegment(this);
            rightSegment = new RightSegment(this, desableShop);
            centerSegment = new CenterSegment(this);

            // Subscribed last, after all three segments exist, because StateChanged calls into
            // them.
            BindEvents();
        }

        private TexturedRect backLight;
        private void BaseInit()
        {
            sharedAtlas = Atlas.Get("shared");

            // The background light is a child at z-index 1, and its material is exposed as
            // bakeMaterial.
            backLight = new TexturedRect()
                .SetSprite(Atlas.Get("shared")["topbar.light"], SpriteSetMode.textureAndSize)
                .Style("z-index:1;width:100%;top:0.0sh;")
                .AppendTo(this)
                .SetName("background")
                as TexturedRect;
            
            bakeMaterial = backLight.GetMaterial();

            // Styles the bar itself and attaches it to the root at z-index 100.
            Style("width:100%;height:0.11sh;z-index:100;top:0sh;")
                .AppendToRoot()
                .SetName("TopBar");
        }

        public void SwitchToBurger()
        {
            leftSegment.SwitchToBurger();
        }

        public void SwitchToBackButton()
        {
            leftSegment.SwitchToBackButton();    
        }

        private void BindEvents()
        {
            PlayerState.onStateChange += StateChanged;
        }

        private void UnbindEvents()
        {
            PlayerState.onStateChange -= StateChanged;
        }

        public void HideMiddle()
        {
            // The center segment and the background light move together to the same top offset.
            centerSegment
                .Animate(0.3f, CurvesPrefab.smoothStart, new Top(-0.09f));
            backLight
                .Animate(0.3f, CurvesPrefab.smoothStart, new Top(-0.09f));
        }

        public void ShowMiddle()
        {
            centerSegment
                .Animate(0.3f, CurvesPrefab.smoothStop, new Top(0));
            backLight
                .Animate(0.3f, CurvesPrefab.smoothStop, new Top(0));
        }

        public void SwitchToOnline()
        {
            centerSegment.SwitchToOnline();
        }

        public void SwitchToOffline()
        {
            centerSegment.SwitchToOffline();
        }

        public void HideBar()
        {
            // Slides the whole bar and the light to the same negative top offset; ShowBar returns
            // both to 0.
            this.Animate(0.3f, CurvesPrefab.smoothStart, new Top(-0.09f));
            backLight
                .Animate(0.3f, CurvesPrefab.smoothStart, new Top(-0.09f));
        }

        public void ShowBar()
        {
            this.Animate(0.3f, CurvesPrefab.smoothStart, new Top(0f));
            backLight
                .Animate(0.3f, CurvesPrefab.smoothStart, new Top(0f));
        }

        void StateChanged(PlayerState.State state, int delta)
        {
            // Ignores changes that arrive after the bar has been removed.
            if(removed) return;
            switch (state)
            {
                case PlayerState.State.expa:
                    leftSegment.PlayerExpaChanged();
                    break;
                case PlayerState.State.silver:
                    rightSegment.SilverChanged();
                    break;
                case PlayerState.State.gold:
                    rightSegment.GoldChanged();
                    break;
                case PlayerState.State.fuel:
                    centerSegment.FuelChanged();
                    break;
                // Unlimited fuel, max fuel and accauntType all trigger the center segment's fuel
                // state refresh, while a plain fuel change goes to FuelChanged; states not listed
                // are ignored.
                case PlayerState.State.unlimitedFuel:
                case PlayerState.State.maxFuel:
                    centerSegment.FuelStateUpdated();
                    break;
                case PlayerState.State.accauntType:
                    centerSegment.FuelStateUpdated();
                    break;
            }
        }

        public override void Remove()
        {
            // Unsubscribing before base removal stops the static event from calling into a removed
            // bar.
            UnbindEvents();
            base.Remove();
        }
    }
}

/*
 * Provides a base for tutorial icons and a tap hint that flips between hold and press sprites.
 * ActionIcon builds a zero-size root element at z-index 150 holding one icon from the "tutorial"
 * atlas. Action_Tap sets the first sprite and toggles it in Update.
 */
using LanteTra.UI;
using UnityEngine;

using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Tutorial {

	public abstract class ActionIcon : Rect {

		protected Atlas atlas;
		protected TexturedRect icon;

		protected ActionIcon() {
			this.style = "width:0px;height:0px;z-index:150;";

			atlas = Atlas.Get("tutorial");

			icon = new TexturedRect().
				SetOuter().
				Style("left:0sh;top:0sh;").
				AppendTo(this) as TexturedRect;

			this.notGeneratingEvent = true;
			icon.notGeneratingEvent = true;

			AppendToRoot();
		}
	}
	public class Action_Tap : ActionIcon {

		bool taped;
		float stateTime;
		
		public Action_Tap() {
			icon.SetSprite(atlas["action_tap_hold"], SpriteSetMode.textureAndSize);
		}

		public override void Update() {
			base.Update();

			stateTime += Time.deltaTime;

			// Flips the sprite every 0.75 s. The counter resets to 0, so time past 0.75 s is
			// dropped rather than carried over.
			if (stateTime > 0.75f) {
				stateTime = 0f;

				taped = !taped;
				
				icon.SetSprite(atlas[taped?"action_tap_press":"action_tap_hold"], SpriteSetMode.textureAndSize);
			}
		}
	}
}

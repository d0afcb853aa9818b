/*
 * A touch button for an employee slot whose icon, caption and background sprite depend on a
 * SlotState, and which runs the supplied action when a finger is lifted inside it. UpdateState
 * sets the icon and caption and then re-applies the background for the current highlight. The
 * finger-down handler follows the touch and switches the highlight as the finger moves in and out
 * of the button.
 */
using UnityEngine;
using System;

using LanteTra;
using LanteTra.UI;
using Font = LanteTra.UI.Font;

using DB.Online;

namespace DB.GUI.Garage.Online.Employee {
	public class Button : TexturedRect {

		private readonly EmployeeID employeeID;
		private readonly Action action;

		private Atlas atlasOnline;

		private TexturedRect actionIcon;
		private Label actionTitle;

		private SlotState currentState;
		/// <summary>
		/// Tracks whether the active background is shown. HiglightOn and HiglightOff set it, and
		/// UpdateState reads it to choose between the active and standard sprite.
		/// </summary>
		private bool fingerOver = false;

		public Button (EmployeeID employeeID, Action action) {
			this.employeeID = employeeID;
			this.action = action;
			BaseInits ();
			CreateContent ();
			OnFingerDown (FingerDown);
		}

		private void BaseInits () {
			atlasOnline = Atlas.Get ("online");

			// Sized from the Slot constants and anchored top-right, inset by the container border
			// on both sides.
			height = new Unit (Slot.contantHeight);
			width = new Unit (Slot.buttonWidth);
			right = new Unit (Slot.containerBorder);
			top = new Unit (Slot.containerBorder);
		}

		private void CreateContent () {
			actionIcon = new TexturedRect ().Style ("center:0px;middle:-0.025sh;").AppendTo (this) as TexturedRect;
			actionTitle = new Label (new LanteTra.UI.ScreenHeight (0.045f), Font.TextAlign.center, Font.TextVAlign.top)
				.SetColorFilling (Color.white, new Color (0.6f,0.75f,0.98f), Font.FontColorFilling.verticalGradient)
				.SetText (string.Empty).Style ("width:100%;height:0.05sh;top:0.085sh;").AppendTo (this) as Label;
		}

		public void UpdateState (SlotState state) {
			currentState = state;
			switch (state) {
				case SlotState.available :
					// The available and hired states use the same applay icon and differ only in
					// caption.
					actionIcon.SetSprite (atlasOnline ["employee.button.action.applay"], SpriteSetMode.textureAndSize);
					actionTitle.SetText (Localization.GetString ("online.employee.action.appoint"));
					break;
				case SlotState.hired :
					actionIcon.SetSprite (atlasOnline ["employee.button.action.applay"], SpriteSetMode.textureAndSize);
					actionTitle.SetText (Localization.GetString ("online.employee.action.appointed"));
					break;
				case SlotState.notAvailable :
					actionIcon.SetSprite (atlasOnline ["employee.button.action.hire"], SpriteSetMode.textureAndSize);
					actionTitle.SetText (Localization.GetString ("online.employee.action.hire"));
					break;
			}
			// Re-applies the background so it matches the new state; without this the previous
			// state's colour would stay, and the first call is what sets any background at all.
			if (fingerOver) HiglightOn (); else HiglightOff ();
		}

		/// <summary>
		/// The handlers are attached to this touch's own state object, so each press gets its own
		/// subscriptions. TestPoint checks the finger position against the button's area.
		/// </summary>
		private void FingerDown (Element s, LanteTra.UI.Event e) {
			var fingerTouch = e.addParams as FingerTouchState;
			// Highlight methods run only on transitions, not on every move update.
			fingerTouch.onUpdate += fingerState => {
				if (TestPoint (fingerState.position)) {
					if (!fingerOver) {
						HiglightOn ();
					}
				} else if (fingerOver) {
					HiglightOff ();
				}
			};
			fingerTouch.onEnded += fingerState => {
				// Lifting outside the button runs no action; the highlight was already removed by
				// onUpdate when the finger left.
				if (TestPoint (fingerState.position)) {
					HiglightOff ();
					if (action != null) action ();
				}
			};
		}

		/// <summary>
		/// Overridable. A state matching no case changes no sprite but still sets fingerOver.
		/// </summary>
		protected virtual void HiglightOn () {
			fingerOver = true;
			switch (currentState) {
				case SlotState.available : 
					SetSprite (atlasOnline ["employee.button.green.active"], SpriteSetMode.textureOnly);
					break;
				case SlotState.hired : 
					SetSprite (atlasOnline ["employee.button.blue.active"], SpriteSetMode.textureOnly);
					break;
				case SlotState.notAvailable : 
					SetSprite (atlasOnline ["employee.button.orange.active"], SpriteSetMode.textureOnly);
					break;
			}
		}

		protected virtual void HiglightOff () {
			fingerOver = false;
			switch (currentState) {
				case SlotState.available : 
					SetSprite (atlasOnline ["employee.button.green.std"], SpriteSetMode.textureOnly);
					break;
				case SlotState.hired : 
					SetSprite (atlasOnline ["employee.button.blue.std"], SpriteSetMode.textureOnly);
					break;
				case SlotState.notAvailable : 
					SetSprite (atlasOnline ["employee.button.orange.std"], SpriteSetMode.textureOnly);
					break;
			}
		}

	}

}

/*
 * Shows a panel of icons for the current shop actions, one per action that is not silent, and
 * keeps it in step with the Manager's shop-action started and removed events. The icon texture
 * bundle is loaded when the first icon is added and unloaded when the last icon is removed, both
 * decided by the icon count. After each change the icons are restacked down the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra.UI;
using LanteTra;
// using LanteTra.Localization; (a class, not a namespace)
using Rect = LanteTra.UI.Rect;
using DB.PremiumShop.Actions;
using DB.PremiumShop;
using Color = LanteTra.UI.Animations.Color;
using DB.Events;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Garage.Actions {
	public class ActionsHolder : Rect {

		/// <summary>
		/// Icons in display order; the index sets each icon's height and an empty list marks the
		/// bundle as not loaded.
		/// </summary>
		List<ActionsIcon> actionIcons;

		public ActionsHolder() {
			Style("color:#fff0;height:0.5sh;width:0.25sh;top:0.35sh;right:0px;").AppendToRoot();
			this.obstruct3D = false;

			actionIcons = new List<ActionsIcon>(5);

			List<ShopAction> actions = ShopAction.actionList;
			for (int i = 0; i < actions.Count; i++) {
				var action = actions[i];
				if (action != null && action.silent==false)
					AddAction(action);
            }

            RepositionIcons();

            Manager.onShopActionStarted += NewActionStarted;
            Manager.onShopActionRemoved += ActionRemoved;
		}

		private void NewActionStarted(Shop_Action_Started evnt) {
			// This must run before the Add, because it checks for a count of zero to load the
			// bundle only for the first icon.
			CheckResources();

			ActionsIcon icon = new ActionsIcon(evnt.action);
			icon.AppendTo(this);
			actionIcons.Add(icon);

			RepositionIcons();
		}

		private void ActionRemoved(Shop_Action_Removed evnt) {
			// Only the first icon holding the removed action is dropped; if none matches, the list
			// stays as it was.
			for (int i = 0; i < actionIcons.Count; i++) {
				ActionsIcon icon = actionIcons[i];
				if (icon.action == evnt.action) {
                    Debug.Log("Это нужная иконка!");
                    actionIcons.RemoveAt(i);
					icon.Remove();
					if(actionIcons.Count==0)
						LanteTra.BundleManager.UnloadBundle("bmp_actions_icons");
					break;
				}
			}

			RepositionIcons();
		}		

		private void CheckResources() {
			if (actionIcons.Count == 0) {
				LanteTra.BundleManager.LoadBundle("textures/gui/actions/bmp_action_icons", "bmp_actions_icons");
			}
		}

		private void AddAction(ShopAction action) {
			CheckResources();

			ActionsIcon icon = new ActionsIcon(action);
			icon.AppendTo(this);
			actionIcons.Add(icon);

		}

		private void RepositionIcons() {
			for (int i = 0; i < actionIcons.Count; i++) {
				ActionsIcon icon = actionIcons[i];
				// Each icon sits 0.2 screen heights below the one before; for example i = 2 gives
				// a top of 0.4.
				icon.top = new ScreenHeight(i * 0.2f);
			}
		}
		
		public void Desable() {
			// Slides right to -0.21 over 0.3 seconds, and hides only once the slide ends.
			Animate(0.3f, () => Hide(), new Animations.Right(-0.21f));
		}

		public void Enable() {
			Show();

			Animate(0.3f, new Animations.Right(0.0302f));

		}

		public override void Remove() {
			base.Remove();

            // Without this, the Manager events would keep calling into a panel that has been
            // removed.
            Manager.onShopActionStarted -= NewActionStarted;
            Manager.onShopActionRemoved -= ActionRemoved;
		}
	}

}

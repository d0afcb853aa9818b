/*
 * Bottom-bar button that opens the premium shop and carries two markers: a sign shown while the
 * premium_shop collection has any actions, and a text bubble faded in when ShopAction.haveChanges
 * is set. Both markers are re-evaluated when a shop action starts and when the bottom menu is
 * toggled on. Removing an action re-checks only the sign. Opening the shop hides the bubble, and
 * toggling the menu off fades the sign out.
 */
using LanteTra;
using LanteTra.Animation;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.UI.FX;
using LanteTra.View3D;
using DB.Cars;
using DB.Events;
using DB.GUI.PremiumShop;
using DB.Progress;
// using DB.Shop; (no such namespace in this version)
using DB.PremiumShop.Actions;
using UnityEngine;

namespace DB.GUI.Garage.BottomBar
{
	public class ShopButton : BottomBarButton
	{
		private Element newOffersBuble;

		public ShopButton(GarageMainMenu bottomMenu) : base(bottomMenu, "bottom.icon.shop", "bottomBar.lables.shop")
		{
			left = new ScreenHeight(0.93f);
			// The bubble must exist before CheckSpecialOffers runs, because that method uses
			// newOffersBuble directly.
			CreateOfferBuble();
			CheckSpecialOffers();
			CreateSimpleSign();
		}

		public override void ActivateAction()
		{
			base.ActivateAction();
			if(bottomMenu.garageGui.allowToolkitChange)
			{
				PremiumShop.Shop.OpenShop(ShopPartition.auto);
				newOffersBuble.Hide();
			}
		}

		protected override void BindEvents()
		{
			base.BindEvents();
			Manager.onShopActionStarted += ShopActionStarted;
			Manager.onShopActionRemoved += ShopActionRemoved;
			bottomMenu.onMenuToggle += (menu, state)=>
			{
				if(state)
				{
					CheckSign();
					CheckSpecialOffers();
				}else
				{
					sign.FadeOut(0.1f);
				}
			};
		}

		private void ShopActionRemoved(Shop_Action_Removed evnt)
		{
			// The sign check is deferred until before the next update instead of running inside
			// the removal event.
			LanteTra.Application.ExecuteBeforeUpdate(CheckSign);
		}

		private void ShopActionStarted(Shop_Action_Started evnt)
		{
			CheckSign();
			CheckSpecialOffers();
		}

		protected override void UnbindEvents()
		{
			base.UnbindEvents();
			Manager.onShopActionStarted -= ShopActionStarted;
			Manager.onShopActionRemoved -= ShopActionRemoved;
		}

		protected override void CheckSign()
		{
			base.CheckSign();
			bool signState = false;
			if(ShopAction.GetActionsByCollection(ShopActionCollection.premium_shop).Count > 0)
			{
				signState = true;
			}
			if(signState)
			{
				sign.FadeIn(0.4f);
			}else
			{
				// Unlike the 0.4 s fade-in, an empty collection hides the sign at once.
				sign.Hide();
			}
		}

		private void CreateOfferBuble()
		{
			Element holder = new Panel(0.0118f.screenHeight()).SetSprite(bottomMenu.atlasShared["hints.background"], 9).Style("center:0px;top:-0.11sh;").IgnoreEvents().AppendTo(this).SetOuter(bottomMenu.garageGui.rootNode);
			Element arrow = new TexturedRect().SetSprite(bottomMenu.atlasShared["hints.arrow"], SpriteSetMode.textureAndSize).Style("center:0px;bottom:-0.049sh;").AppendTo(holder).SetOuter(bottomMenu.garageGui.rootNode);
			Label label = new Label(0.037f.screenHeight()).SetAutosize(false, false).SetTextAreaSize(new Vector2(0.7f, 0.060f) * LanteTra.UI.GUI.screenHeight).SetText(Localization.GetString("actions.window.preview"), true).Style("width:10px;height:10px;top:0.008sh;left:0.015sh;").AppendTo(holder) as Label;
			// The bubble panel is sized from the label's measured text plus 0.025 screen heights
			// on each axis. With a screen height of 1000 px and text measuring 300 by 40, the
			// panel becomes 325 by 65.
			Vector2 textSize = label.fontParams.calculatedSize;
			textSize.y += LanteTra.UI.GUI.screenHeight * 0.025f;
			textSize.x += LanteTra.UI.GUI.screenHeight * 0.025f;
			holder.width = new Unit(textSize.x);
			holder.height = new Unit(textSize.y);
			newOffersBuble = holder.Hide();
		}

		private void CheckSpecialOffers()
		{
			if(ShopAction.haveChanges)
			{
				// Any running animation is stopped first, so repeated calls restart a single 0.6 s
				// delay. After that delay the bubble and its children fade in over 0.6 s.
				newOffersBuble.StopAnimation(false).Animate(0.6f, ()=>
				{
					newOffersBuble.FadeInRecursively(0.6f);
				},new Delay());
			}else
			{
				newOffersBuble.Hide();
			}
		}
	}
}

/*
 * Previews one shop offer in a popup by building that offer's own tile inside it. The constructor
 * locks the popup and shop atlases, pushes an escape action and subscribes to shop-action removal,
 * and Remove undoes each of these. The popup therefore closes on Escape or when its own action is
 * removed from the shop.
 */
using UnityEngine;
using DB.GUI.PremiumShop;
using DB.PremiumShop;
using DB.PremiumShop.Actions;
using DB.GUI.PremiumShop.Offers;
using DB.Events;
using LanteTra.UI;
using LanteTra;

namespace DB.GUI.Popup
{
	/// <summary>
	/// Окно "Превью спецюпредложения из магаза"
	/// </summary>
	public class SpecialOfferPreview : NotificatorBase
	{
		private Atlas atlasPopup;
		private Atlas atlasShop;
		private ShopAction action;

		/// <summary>
		/// Окно "Превью спецюпредложения из магаза"
		/// </summary>
		public SpecialOfferPreview(ShopAction action) : base( Localization.GetString("actions.window.preview"), null, true)
		{
			this.action = action;
			windowBack.width	= new ScreenHeight (0.884f);
			windowBack.height 	= new ScreenHeight (0.493f);

			atlasPopup = Atlas.LockTemporary("texture/gui/atlas/popup/","popup");
			atlasShop= Atlas.LockTemporary("texture/gui/atlas/shop/","shop");

			// Remove pops this entry, which keeps the escape-action stack balanced as long as
			// every close goes through Remove.
			Environment.current.PushEscapeAction(()=>{
				Close();
				return false;
			});

			OfferTile tile = action.CreateTile();
			tile.Style("top:0.083sh;left:0.005sh;");
			tile.AppendTo(container);

			// Only half-size tiles change the layout: the window narrows from 0.884 to 0.75 screen
			// heights and the tile is centred.
			switch(action.tileSize)
			{
			case TileSize.half:
				windowBack.width = new ScreenHeight (0.75f);
				tile.center = new Unit(0);
				break;
			}
			Manager.onShopActionRemoved += ActionRemoved;
		}

		private void ActionRemoved(Shop_Action_Removed evnt)
		{
			if(evnt.action == this.action)
				Close();
		}

		public override void Remove ()
		{
			Environment.current.PopEscapeAction();
			base.Remove ();
			Atlas.UnlockTemporary("popup");
			Atlas.UnlockTemporary("shop");

			Manager.onShopActionRemoved -= ActionRemoved;
		}
	}
}

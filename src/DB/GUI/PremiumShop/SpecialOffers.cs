/*
 * Builds the special-offers page from the premium-shop actions: one tile per action laid out in a
 * grid, or an empty-state label when there are none. The constructor locks the chests atlas and
 * subscribes to action removal, and Remove releases both.
 */
namespace DB.GUI.PremiumShop {
	public class SpecialOffers : Partition {
		
		public static LanteTra.UI.Atlas chestAtlas;
		
		
		public SpecialOffers (Shop owner) : base(owner, ShopPartition.specialOffet){
			this.color = new UnityEngine.Color(1,1,1,0);
			
			chestAtlas = LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/chests/", "chests");
			
			var atlas = LanteTra.UI.Atlas.Get("shared");
			var actionsList = DB.PremiumShop.Actions.ShopAction.GetActionsByCollection(DB.PremiumShop.Actions.ShopActionCollection.premium_shop);
			
			DB.PremiumShop.Actions.ShopAction.Lookup();
			
			
			if(actionsList.Count > 0){
				SetOffers(actionsList);
			}else{
				SetEmpty();
			}
			Events.Manager.onShopActionRemoved += OfferRemoved;
		}
		
		/// <summary>
		/// Waits 0.3 s before recounting the actions, then shows the empty label if none remain.
		/// </summary>
		void OfferRemoved(Events.Shop_Action_Removed evnt){
			new LanteTra.Timer(0.3f, () => {
				if(
					DB.PremiumShop.Actions.ShopAction.GetActionsByCollection(DB.PremiumShop.Actions.ShopActionCollection.premium_shop).Count == 0
				){
					SetEmpty();
				}
			}, "SpecialOffer.OfferRemoved", false, null);
		}
		void SetOffers (System.Collections.Generic.List<DB.PremiumShop.Actions.ShopAction> actionsList) {
			var tiles = new System.Collections.Generic.List<Offers.OfferTile>(actionsList.Count);
			foreach (DB.PremiumShop.Actions.ShopAction action in actionsList) {
				var offerTile = action.CreateTile();
				offerTile.AppendTo(this);
				tiles.Add(offerTile);
			}
			
			// Tiles are ordered by the integer value of tileSize before placement; List.Sort is
			// not stable, so tiles of equal size may change order.
			tiles.Sort((Offers.OfferTile a, Offers.OfferTile b) => 
				((int)a.tileSize).CompareTo( (int)b.tileSize )
			);
			
			// A full tile takes a whole row, while half tiles fill the left side and then the
			// right, and the right one ends the row. Row n sits at n × 0.431 + 0.0234 sh, so row 1
			// is at 0.4544sh.
			int y = 0;
			int x = 0;
			float offset = 0.0234f;
			float tileStep = 0.431f;
			foreach (Offers.OfferTile tile in tiles) {
				tile.top = new LanteTra.UI.ScreenHeight(y*tileStep+offset );
				switch (tile.tileSize) {
					case Offers.TileSize.full:
						tile.left = new LanteTra.UI.ScreenHeight(offset);
						x = 0;
						y++;
						break;
					case Offers.TileSize.half:
						if (x == 0) {
							x = 1;
							tile.left = new LanteTra.UI.ScreenHeight(offset);
						} else {
							x = 0;
							tile.right = new LanteTra.UI.ScreenHeight(offset);
							y++;
						}
						break;
				}
			}
		}
		void SetEmpty () {
			new LanteTra.UI.Label(
				new LanteTra.UI.ScreenHeight(0.055f),
				LanteTra.UI.Font.TextAlign.center,
				LanteTra.UI.Font.TextVAlign.middle
			).SetText(LanteTra.Localization.GetString("shop.offers.empty")).Style("width:100%;height:100%;top:-0.02sh;color:#bbb;").AppendTo(this);
		}
		
		public override void Remove () {
			base.Remove();
			LanteTra.UI.Atlas.UnlockTemporary("chests");
			Events.Manager.onShopActionRemoved -= OfferRemoved;
		}
		
	}
}

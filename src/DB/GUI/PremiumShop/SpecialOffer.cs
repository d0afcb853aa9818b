/*
 * Fills the special-offer section of the premium shop with a tile for each current shop action,
 * laid out in a two-column grid, or with an empty-state label when there are none. The constructor
 * temporarily locks the chests atlas and subscribes to shop-action removal. Remove unlocks that
 * atlas and unsubscribes, so those calls must stay paired.
 */
using System;
using System.Collections.Generic;
using DB.PremiumShop.Actions;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using DB.GUI.PremiumShop.Offers;
using DB.Events;

namespace DB.GUI.PremiumShop
{
    public class SpecialOffer : Partition
    {

        public static Atlas chestAtlas;
        
        
        public SpecialOffer(Shop owner):base(owner, ShopPartition.specialOffet)
        {
            
            color = new UnityEngine.Color(1, 1, 1, 0);
            chestAtlas = Atlas.LockTemporary("texture/gui/atlas/chests/", "chests");
            
            Atlas.Get("shared");


            List<ShopAction> shopList = ShopAction.actionList;
            ShopAction.Lookup();
            
            // shopList is the list fetched before Lookup ran, and its count decides between tiles
            // and the empty label.
            if (shopList.Count > 0)
            {
                SetOffers(shopList);
            }
            else
            {
                SetEmpty();
            }


            Manager.onShopActionRemoved += OfferRemoved;
        }

        void OfferRemoved(Shop_Action_Removed evnt)
        {
            // Waits 0.3 seconds before checking the list, then shows the empty label only if no
            // actions remain.
            new Timer(0.3f, () =>
                {
                    if (ShopAction.actionList.Count == 0)
                    {
                        SetEmpty();
                    }
                }, "SpecialOffer.OfferRemoved");
        }


        private void SetOffers(List<ShopAction> actionsList)
        {
            
             List<OfferTile> offerList = new List<OfferTile>(actionsList.Count);

             foreach (var shopAction in actionsList) 
             {
                 OfferTile tile = shopAction.CreateTile();
                 tile.AppendTo(this);

                 offerList.Add(tile);
             }


             // Orders the tiles by the integer value of their TileSize before they are placed.
             offerList.Sort((a, b) => ((int)(a.tileSize)).CompareTo((int)(b.tileSize)));


             int column = 0; //horizontal
             int row = 0; // vertocal
             float columnStartAt = 0.0234f;
             float rowOffset = 0.431f;

             // A full tile takes a row by itself at the left edge. Half tiles alternate: the first
             // goes to the left, and the second is pinned to the right and advances the row. For
             // half, half, full, the tops come out as 0.0234, 0.0234 and 0.4544 screen heights,
             // the last being row 1 times 0.431 plus 0.0234.
             foreach (var offerTile in offerList) 
             {
                 offerTile.top = new ScreenHeight(row * rowOffset + columnStartAt);

                 switch (offerTile.tileSize) 
                 {
                     case TileSize.full:
                     
                         offerTile.left = new ScreenHeight(columnStartAt);

                         column = 0;
                         row++;

                         break;

                     case TileSize.half:

                         if (column == 0) 
                         {
                             column = 1;

                             offerTile.left = new ScreenHeight(columnStartAt);
                         }
                         else
                         {
                             column = 0;
                             offerTile.right = new ScreenHeight(columnStartAt);

                             row++;
                         }

                         break;
                 }
             }
        }


        private void SetEmpty()
        {

            new Label(new ScreenHeight(0.055f), TextAlign.center, TextVAlign.middle)
				.SetText(Localization.GetString("shop.offers.empty"))
                .Style("width:100%;height:100%;top:-0.02sh;color:#bbb;")
                .AppendTo(this);
        }

        public override void Remove()
        {
            base.Remove();

            Atlas.UnlockTemporary("chests");
            // Unsubscribing stops OfferRemoved from running for a partition that has already been
            // removed.
            Manager.onShopActionRemoved -= OfferRemoved;
        }
    }
}

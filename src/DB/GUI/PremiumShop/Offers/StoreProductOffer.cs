/*
 * An offer tile for an in-app store product whose buttons follow the action's payment state. A
 * bought action gets a collect button, a completed one is greyed and desaturated, and any other
 * state gets a buy button plus an optional preview button. The buy button stays disabled with
 * loading text until PrepareProduct reports the product ready, then shows the localized store
 * price. Its tap handler locks the tile according to the purchase type before sending BuyRequest.
 */
using System.Collections.Generic;
using DB.PremiumShop.Actions;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Render;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DB.GUI.PremiumShop.Offers
{
    public class StoreProductOffer : OfferTile
    {
        private StoreProductAction storeProductAction;

        private NotificationButtonGreen collectButton;
        private GreenBuyButton buyButton;
        private NotificationButtonBlue previewButton;

        public StoreProductOffer(TileSize size, StoreProductAction action, Sale sale) : base(size, action, sale)
        {
            SetStoreProductAction(action);
        }

        private void SetStoreProductAction(StoreProductAction action)
        {
            storeProductAction = action;
            switch (action.paymentState)
            {
                case ActionState.bought:
                    CreateProductCollectButton();
                    break;
                case ActionState.complited:
                    Render_Correction(RMode_Correction.saturation).saturation = 0;
                    color = new Color(0.5f, 0.5f, 0.5f);
                    break;
                default:
                    CreateProductBuyButton();
                    if(action.hasPreview) CreatePreviewButton();
                    break;
            }
        }

        private void CreateProductCollectButton()
        {
            // Disabling before CollectRequest stops repeated taps from sending more requests.
            collectButton = (new NotificationButtonGreen(Localization.GetString("actions.common.take"), () => {
                collectButton.Disable(true);
                storeProductAction.CollectRequest();
            })
            .Style("bottom:0.00sh;width:0.43sh;z-index:10;") as Element).AppendTo(this) as NotificationButtonGreen;
        }

        private void CreateProductBuyButton()
        {
            buyButton = (new GreenBuyButton(Localization.GetString("actions.common.loadShopData"), () => {
                // Repeat-purchase products keep the button as it is. Block-after-buy greys the
                // tile and drops the button, other types only disable it, and both lose the
                // preview. BuyRequest is sent in every case.
                if(storeProductAction.boughtType != BoughtType.multiplyTimeBuy)
                {
                    if(storeProductAction.boughtType == BoughtType.blockAfterBuy)
                    {
                        Render_Correction(RMode_Correction.saturation).saturation = 0;
                        color = new Color(0.5f, 0.5f, 0.5f);
                        buyButton.Remove();
                    }
                    else
                    {
                        buyButton.Disable(true);
                    }
                    if(previewButton != null)
                    {
                        previewButton.Remove();
                        previewButton = null;
                    }
                }
                storeProductAction.BuyRequest();
            }, sale).Style("bottom:0.00sh;width:0.43sh;z-index:10;") as Element)
            .AppendTo(this) as GreenBuyButton;

            // Wide tiles right-align the buy button, and narrow ones centre it.
            switch(tileSize)
            {
                case TileSize.full:
                case TileSize.huge:
                    buyButton.right = 0.ScreenHeight();
                    break;
                case TileSize.half:
                case TileSize.tall:
                    buyButton.center = 0.Unit();
                    break;
            }

            // PrepareProduct returns true when the product is ready at once. On false, the button
            // is disabled below and a later successful callback re-enables it. A callback run
            // inside the call sees loading still false and leaves the button alone.
            bool loading = false;
            loading = !storeProductAction.PrepareProduct(success => {
                if(removed) return;
                if(success)
                {
                    if(loading) buyButton.Disable(false);
                    ProductMetadata pd = storeProductAction.product._definition.metadata;
                    // This replaces the loading text with the localized price. On failure the
                    // button stays disabled and keeps showing the loading text.
                    buyButton.SetStoreData(pd.localizedPrice, pd.isoCurrencyCode);
                }
            });
            if(loading || storeProductAction.product == null) buyButton.Disable(true).SetLabelText(Localization.GetString("actions.common.loadShopData"));
        }
        private void CreatePreviewButton()
        {
            previewButton = (new NotificationButtonBlue(Localization.GetString("settings.gui.testdrive"), () => {
                    storeProductAction.PreviewAction();
                })
                .Style("bottom:0.00sh;width:0.43sh;z-index:10;left:0px;") as Element)
                .AppendTo(this) as NotificationButtonBlue;
        }
    }
}

/*
 * A full-screen premium offer toolkit pushed onto the garage. It holds a tiled background, a close
 * button and two offer windows, silver and gold, each with a buy button bound to a store product.
 * Each window loads its artwork from a localized asset bundle asynchronously. Its buy button shows
 * a loading caption and stays disabled until the store returns the product, after which it shows
 * the localized price. The close button and the purchase callback both pop the toolkit; activation
 * hides the garage top bar and deactivation shows it again.
 */
using System;
using DB.IAP;
using DB.Progress;
using DB.Progress.Trading;
// using DB.UI.Holder; (no such namespace in this version)
using LanteTra;
using DB.GUI.Garage;
using DB.GUI.Controllers;
using LanteTra.Common;
using LanteTra.Model;
using LanteTra.UI;
using LanteTra.UI.Lite;
using LanteTra.UnityServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Purchasing;

namespace DB.GUI.Premium
{
    public class PremiumTK : Toolkit
    {
        Atlas sharedAtlas;
        private OwnerGarage garageGui;
        Element background;

        public PremiumTK(OwnerGarage garageGui)
        {
            this.garageGui = garageGui;

            // CreateBackground must run first: it loads sharedAtlas and creates background, and
            // the close button and both windows read the atlas and attach to that background.
            CreateBackground();
            CreateCloseButton();

            // The second argument names the window's texture in the offers bundle and the third is
            // the store product name handed to CreateBuyButton; centers of -0.328 and +0.328
            // screen heights put the windows on either side of the middle.
            var element = CreateWindow(Localization.GetString("premiumAccaunt.tier.silver"), "silver_premium", "Premium.Silver");
            element.center = new ScreenHeight(-0.328f);
            var second = CreateWindow(Localization.GetString("premiumAccaunt.tier.gold"), "gold_premium", "Premium.Gold");
            second.center = new ScreenHeight(0.328f);
            

            // A caption pinned to the bottom of the background, below both windows.
            var label = new Label(new ScreenHeight(0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top);
            label.SetText(Localization.GetString("premiumAccaunt.offer.forever"));
            label.Style("width:100%;height:0.07sh;bottom:0.00sh;color:#ccc;").AppendTo(background);
        }

        void CreateBackground()
        {
            this.sharedAtlas = Atlas.Get("shared");

            var screenShader = this.sharedAtlas["screen.shader"];

            // Tile size is 0.1 by 0.07 of the screen height, so the pattern scales with the
            // screen; the background fades in over 0.3 seconds inside the toolkit's container.
            this.background = new TileTextureRect()
                .SetTexture(screenShader.texture, screenShader.uv,
                    new Vector2(0.1f, 0.07f) * LanteTra.UI.GUI.screenHeight)
                .Style("width:100%;height:100%;z-index:10;")
                .AppendTo(container)
                .FadeIn(0.3f);
        }

        void CreateCloseButton()
        {
            TexturedRect closeButton;

            float closiHoldX,closeHoldY;
            // Screens with aspectRation below 1.4 place the close button at 0.598 screen heights
            // from center and 0.015 from the top; all others use 0.68 and 0.02.
            if (LanteTra.UI.GUI.aspectRation < 1.4f)
            {
	            closiHoldX = 0.598f;
	            closeHoldY = 0.015f;
            }
            else
            {
	            closiHoldX = 0.68f;
	            closeHoldY = 0.02f;
            }

            // Formatting with the invariant culture keeps a period as decimal separator in the
            // style string whatever the device locale, since some cultures would write 0.598 as
            // 0,598.
            closeButton = new TexturedRect()
                .SetSprite(this.sharedAtlas["notification.close"], SpriteSetMode.textureAndSize)
                .Style("center:" + closiHoldX.ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;top:" + closeHoldY.ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;z-index:30;")
                .OnTap(((element, e) => garageGui.PopToolkit()))
                .AppendTo(background)
                as TexturedRect;
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        Element CreateWindow(string title, string tetxureName, string unifyName)
        {
            var notificationBack = this.sharedAtlas["notification.back"];

            // Tile width is fixed at 120 and tile height is 32 scaled by the sprite's
            // height-to-width ratio; a sprite 64 wide and 128 tall gives a 120 by 64 tile.
            var windowsBack = new TileTextureRect()
                .SetTexture(notificationBack.texture, notificationBack.uv,
                    new Vector2(120,
                        32 * notificationBack.height.value / notificationBack.width.value))
                .Style("top:0.112sh;width:0.6184sh;height:0.8157sh;z-index:10;")
                .SetName("windowsBack")
                .AppendTo(background)
                as TileTextureRect;

            var header = new TexturedRect()
                .SetSprite(this.sharedAtlas["notification.header"], SpriteSetMode.textureAndSize)
                .Style("width:100%;z-index:20;")
                .SetName("Header")
                .AppendTo(windowsBack);

            // This bordered container is where the offer artwork is added once the bundle loads.
            var container = new Border(new Unit(0.0078f, SUnit.screenHeight))
                .SetSprite(this.sharedAtlas["notification.border"], new Unit(6f))
                .Style("width:100%;height:100%;pixel-correction:-0.0026#sh;z-index:10;")
                .SetName("Container")
                .SetOuter()
                .AppendTo(windowsBack) as Border;

            // The glow sits behind the window at z-index -10 and reaches outward through its
            // negative pixel correction.
            var glow = new Border(new Unit(0.23f, SUnit.screenHeight))
                .SetSprite(this.sharedAtlas["notification.glow"], new Unit(25f))
                .Style("width:100%;height:100%;pixel-correction:-0.14#sh;z-index:-10;")
                .SetOuter()
                .AppendTo(windowsBack) as Border;

            
            var label = new Label(new Unit(0.052f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center,
                    LanteTra.UI.Font.TextVAlign.top)
                .SetText(title) as Label;
            label.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f),
                LanteTra.UI.Font.FontColorFilling.verticalGradient);
            label.Style("width:100%;height:0.1sh;top:0.005sh;").AppendTo(header);


            CreateBuyButton(windowsBack, unifyName);


            // The bundle path includes the localization prefix, so each language loads its own set
            // of offer textures.
            string bundleForTex = "ab:textures/gui/actions/" + Localization.prefix + "_offers";


            // The window fades in at once; artwork that arrives later from the bundle runs its own
            // 0.2 second fade.
            windowsBack.FadeInRecursively(0.3f);
            BundleManager.LoadBundle(bundleForTex, "offers_textures",
                b =>
                {
                    // A missing texture is only logged, leaving the window without artwork.
                    var tex = b.GetObjectOrNull<Texture>(tetxureName);
                    if (tex != null)
                    {
                        var offersTexture = new TexturedRect()
                            .SetTexture(tex)
                            .Style(
                                "width:100%;height:100%;pixel-correction:0.087,0.007,0.007,0.007#sh;")
                            .FadeIn(0.2f)
                            .AppendTo(container);
                    }
                    else
                    {
                        Debug.Log("Нет текстуры " + tetxureName);
                    }
                });

            return windowsBack;
        }

        void CreateBuyButton(Element holder, string productName)
        {
            // Both locals start as null so the lambdas can capture them; product stays null until
            // the store callback assigns it, and the button stays disabled until then.
            NotificationButtonGreen buyButton = null;
            StoreProduct product = null;

            buyButton = new NotificationButtonGreen(Localization.GetString("actions.common.loadShopData"),
                () =>
                {
                    buyButton.Disable(true);
                    product.BuyRequest(PremiumActivated);
                }) as NotificationButtonGreen;
            buyButton.Style("bottom:0.02sh;width:0.58sh;center:0px;z-index:15;").AppendTo(holder);
            
            // loading is the negation of what ProcessProducts returns. If the callback runs during
            // that call, loading is still false there, so the button is not re-enabled inside it;
            // if the call returns false and the callback comes later, the check below disables the
            // button and the callback re-enables it.
            bool loading = false;
            loading = !PrepareProduct(
                (success, productLoaded) =>
                {
	                // The toolkit may already be closed when the store answers; a removed
	                // toolkit's button is left untouched.
	                if (removed)
		                return;
	                
	                // A failed store initialization passes null, so the button keeps its disabled
	                // loading caption.
	                if (productLoaded != null)
                    {
                        if(loading)
                            buyButton.Disable(false);
                        
                        product = productLoaded;

                        ProductMetadata metadata = product._definition.metadata;
                        // Price and currency come from Unity IAP's product metadata, so the
                        // caption shows the store's localized price.
                        buyButton.SetLabelText(Localization.GetFormatetString("premiumAccaunt.offer.buy",metadata.localizedPriceString,metadata.isoCurrencyCode));
                    }
                }, productName);
            
            // Covers both a still-pending store answer and one that returned no product.
            if(loading || product == null)
                buyButton.Disable(true).SetLabelText(Localization.GetString("actions.common.loadShopData"));
        }

        void PremiumActivated()
        {
	        garageGui.PopToolkit();
        }
        
        private bool PrepareProduct(System.Action<bool, StoreProduct> callback, string productUnifyName)
        {
            return StoreManager.ProcessProducts(initializationState =>
            {
                // Any state other than success reports false with no product.
                bool success = initializationState == StoreInitializationState.success;
                if (success)
                {
	                var store = StoreManager.GetProductByName(productUnifyName);
                    callback(true, store);
                }
                else
                {
                    callback(false, null);
                }
            });
        }

		public override bool StopRendering() => true;

		/// <summary>
		/// Completion is reported straight after the base call, then the garage top bar is hidden
		/// while the toolkit is shown.
		/// </summary>
		public override void Activation(Action onComplited)
        {
            base.Activation(onComplited);
            onComplited();
			garageGui.topBar.HideBar();
        }

        public override void Deactivation(Action onComplited)
        {
            base.Deactivation(onComplited);
            onComplited();
            // Mirrors Activation by showing the top bar again when the toolkit is deactivated.
            garageGui.topBar.ShowBar();
        }
        
    }
}

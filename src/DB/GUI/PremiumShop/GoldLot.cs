/*
 * Shows one purchasable gold package as a shop tile and starts its store purchase on tap. The
 * constructor builds the frame, gradient title, icon layers and a price placeholder, then asks the
 * gold sales for the best offer on this package before loading the product. The icon texture and
 * the prices arrive later through bundle and store callbacks, and each callback returns early once
 * the tile is removed. With a sale, the regular price moves to a struck-through label, a badge is
 * added, and a tap buys the sale product instead of the base one.
 */
namespace DB.GUI.PremiumShop {
	public class GoldLot : LanteTra.UI.TexturedRect {
		IAP.Products.Gold product;
		IAP.Products.Gold saleProduct;
		LanteTra.UI.TexturedRect iconBack;
		LanteTra.UI.TexturedRect priceHolder;
		LanteTra.UI.TexturedRect icon;
		LanteTra.UI.TexturedRect bonus;
		LanteTra.UI.Label priceLabel;
		LanteTra.UI.Label titleLabel;
		LanteTra.UI.Atlas atlas;
		string productUnifyName;
		LanteTra.UI.Label noSalePrice;
		DB.PremiumShop.Actions.Sale currentSale;
		/// <summary>
		/// Step order matters: Init loads the atlas that every later builder reads, CreatePrice
		/// makes the priceHolder and priceLabel that SetSale resizes, and CheckSale runs before
		/// PrepareProduct so a sale's noSalePrice label exists before the price callback is
		/// registered.
		/// </summary>
		public GoldLot (string unifyName) {
			this.productUnifyName = unifyName;
			Init();
			CreateBaseUI();
			CreateIcon();
			CreatePrice();
			CheckSale();
			PrepareProduct();
			onTap += this.TapAction;
		}
		void Init () {
			this.atlas = LanteTra.UI.Atlas.Get("shop");
			// Sizes are in screen-height units (sh), so the tile keeps its proportions across
			// resolutions; 0.2855sh on a 1080-pixel-high screen is about 308 pixels.
			this.Style("width:0.2855sh;height:0.3907sh;");
		}
		void CreateBaseUI () {
			var frameSprite = this.atlas["lot.border"];
			var frame = new LanteTra.UI.Border(new LanteTra.UI.Unit(4)).SetSprite(frameSprite, new LanteTra.UI.Unit(4)).Style("width:100%;height:100%;pixel-correction:-2;z-index:50;").SetOuter(true).IgnoreEvents(true).AppendTo(this);
			this.titleLabel = new LanteTra.UI.Label(
				new LanteTra.UI.Unit(0.055f, LanteTra.UI.SUnit.screenHeight),
				LanteTra.UI.Font.TextAlign.center,
				LanteTra.UI.Font.TextVAlign.top
			).SDF_Effect_Stroke(UnityEngine.Color.black, 0.37f, 0.4f).SDF_SetThreshold(0.06f, 0.5f).SetColorFilling(
				new UnityEngine.Color(0.961f,0.925f,0.463f), 
				new UnityEngine.Color(0.7f,0.6f,0.27f), 
				LanteTra.UI.Font.FontColorFilling.verticalGradient
			).SetEmbedProcess(this.DescIconDrow).Style("width:100%;height:0.09sh;z-index:25;left:0.0sh;top:0.001sh;")
			.AppendTo(this) as LanteTra.UI.Label;
			titleLabel.fontParams.multyline = false;
		}
		void CreateIcon () {
			this.iconBack = new LanteTra.UI.TexturedRect()
				.SetSprite(this.atlas["lot.back"]).Style("width:100%;height:100%;pixel-correction:0,0,0.083,0#sh;").AppendTo(this) as LanteTra.UI.TexturedRect;
			var star = new LanteTra.UI.TexturedRect()
				.SetSprite(this.atlas["lot.star"]).Style("center:0px;top:0.045sh;z-index:5;width:0.27sh;height:0.27sh;").AppendTo(this) as LanteTra.UI.TexturedRect;
			// No sprite or size yet; PrepareProduct sets both when the shop bundle delivers the
			// texture.
			this.icon = new LanteTra.UI.TexturedRect().Style("z-index:15;center:0px;bottom:0.083sh;").AppendTo(this) as LanteTra.UI.TexturedRect;
		}
		void CreatePrice () {
			this.priceHolder = new LanteTra.UI.TexturedRect()
				.SetSprite(this.atlas["lot.price.holder"], LanteTra.UI.SpriteSetMode.textureAndSize, 0, 0).Style("width:100%;bottom:0px;z-index:20;").AppendTo(this) as LanteTra.UI.TexturedRect;
			this.priceLabel = new LanteTra.UI.Label(
				new LanteTra.UI.Unit(0.06f, LanteTra.UI.SUnit.screenHeight),
				LanteTra.UI.Font.TextAlign.center,
				LanteTra.UI.Font.TextVAlign.top
			).SetColorFilling(
				new UnityEngine.Color(1,1,1), 
				new UnityEngine.Color(0.55f,0.75f,0.98f),
				LanteTra.UI.Font.FontColorFilling.verticalGradient
			).Style("width:100%;height:0.04sh;top:0.006sh;").AppendTo(this.priceHolder) as LanteTra.UI.Label;
			// Placeholder text that stays until the store reports success and a localized price
			// replaces it.
			this.priceLabel.SetText(LanteTra.Localization.GetString("shop.gold.connectToShop"));
		}
		/// <summary>
		/// Keeps the sale with the highest enum value across all gold sale actions. A later action
		/// wins only on a strictly greater value, so when two actions tie, the first one's sale
		/// product name is kept. If nothing beats fullPrice, SetSale is never called and the tile
		/// stays at regular price.
		/// </summary>
		void CheckSale () {
			var sales = GoldPartition.current.goldSales;
			DB.PremiumShop.Actions.Sale sale = DB.PremiumShop.Actions.Sale.fullPrice;
			string saleProductName = string.Empty;
			foreach (var saleAction in sales) {
				DB.PremiumShop.Actions.Sale s = saleAction.CheckLot(this.productUnifyName);
				if (s > sale) {
					sale = s;
					saleProductName = saleAction.GetIAP_SaleProduct(this.productUnifyName);
				}
			}
			if (sale != DB.PremiumShop.Actions.Sale.fullPrice) {
				SetSale(sale, saleProductName);
			}
		}
		void PrepareProduct () {
			product = (IAP.Products.Gold)IAP.StoreManager.GetProductByName(this.productUnifyName);
			// The title shows the base plus bonus amount; for example, count 500 and addCount 50
			// give 550.
			titleLabel.SetText(LanteTra.Localization.GetFormatetString("shop.gold.package.title", (product.count+product.addCount).ToString() ));
			
			if(bonus != null){
				bonus.Remove();
				bonus = null;
			}
			
			// The bundle may arrive after the tile is removed, so removed is checked before the
			// icon is touched.
			LanteTra.BundleManager.GetBundle("shop", (LanteTra.BundleDescriptor bundle)=>{
				if(removed){
					return;
				}
				UnityEngine.Texture iconTexture = bundle.GetObjectOrNull<UnityEngine.Texture>(this.product.shopIcon);
				// A missing texture is only reported as a warning, and the icon stays empty.
				if(iconTexture == null){
					LanteTra.Develop.DevTools.Report(
						"Shop bundle haven't texture "+product.shopIcon,
						"Product "+product.storeId,
						LanteTra.Develop.ReportLevel.warning
					);
					return;
				}
				// Texture pixels are scaled by 1/760 of the screen height, so a 380-pixel-wide
				// icon becomes 0.5sh wide on any device.
				icon.width = new LanteTra.UI.Unit( (float)iconTexture.width / 760, LanteTra.UI.SUnit.screenHeight);
				icon.height = new LanteTra.UI.Unit( (float)iconTexture.height / 760, LanteTra.UI.SUnit.screenHeight);
				icon.SetTexture(iconTexture);
			});
			
			// Prices exist only after store initialization; on any other state the placeholder
			// text stays.
			IAP.StoreManager.ProcessProducts((IAP.StoreInitializationState s)=>{
				if(s == IAP.StoreInitializationState.success){
					if(removed){
						return;
					}
					SetProdutInfo(product);
				}
			});
			
		}
		
		/// <summary>
		/// Writes the base price as the localized price string followed by the ISO currency code.
		/// With a sale active, this text goes into the struck-through noSalePrice label, while
		/// SetSale's callback puts the sale price into priceLabel.
		/// </summary>
		void SetProdutInfo (IAP.Products.Gold product) {
			if(removed){
				return;
			}
			var metadata = this.product.definition.metadata;
			if (saleProduct == null) {
				priceLabel.SetText(string.Format(
					"{0} {1}",
					metadata.localizedPriceString,
					metadata.isoCurrencyCode
				));
			}else{
				noSalePrice.SetText(string.Format(
					"{0} {1}",
					metadata.localizedPriceString,
					metadata.isoCurrencyCode
				));
			}
		}
		/// <summary>
		/// Logs the tap, then buys the sale product once SetSale's store callback has loaded it;
		/// until then, or without a sale, the base product is bought.
		/// </summary>
		void TapAction (LanteTra.UI.Element pSender, LanteTra.UI.Event pEvent) {
			Metrics.LogEvent("premShop", new MetricEventParam("gold", new MetricEventParam("Tap", this.product.unifyName)));
			if (saleProduct != null) {
				IAP.StoreManager.Buy(saleProduct, OnTransactionComplited);
			}else{
				IAP.StoreManager.Buy(product, OnTransactionComplited);
			}
		}
		void OnTransactionComplited () {
			
		}
		
		public void DescIconDrow (LanteTra.UI.Font.TextEmbed embed) {
			Helpers.DescIconDrow_Base(embed, 2.43f);
		}
		
		/// <summary>
		/// Reworks the price strip for a sale: the holder grows to 0.1sh, the main label moves up,
		/// and a grey old-price label gets a red 0.004sh line across it. The badge sprite name is
		/// "sale." plus the sale's integer value. Once the store is ready, the sale product is
		/// looked up by ID and its price replaces priceLabel's text.
		/// </summary>
		public void SetSale (DB.PremiumShop.Actions.Sale sale, string saleProductID) {
			currentSale = sale;
			var atlas = LanteTra.UI.Atlas.Get("shop");
			priceHolder.height = new LanteTra.UI.ScreenHeight(0.1f);
			this.priceLabel.top = new LanteTra.UI.ScreenHeight(-0.005f);
			this.noSalePrice = new LanteTra.UI.Label(
				new LanteTra.UI.ScreenHeight(0.04f),
				LanteTra.UI.Font.TextAlign.left,
				LanteTra.UI.Font.TextVAlign.top
			).SetText(string.Empty).SetAutosize(false, true).SetTextAreaSize(new UnityEngine.Vector2(1000, 30)).Style("height:0.05sh;top:0.05sh;center:0.0sh;color:#ccc;").SetName("OldPrice").AppendTo(this.priceHolder) as LanteTra.UI.Label;
			var underline = new LanteTra.UI.TexturedRect().Style("width:100%;height:0.004sh;top:0.024sh;color:#f00a;right:0px;").AppendTo(this.noSalePrice);
			var saleTip = new LanteTra.UI.TexturedRect().SetSprite(atlas["sale."+((int)sale).ToString()], LanteTra.UI.SpriteSetMode.textureAndSize, 0, 0).Style("z-index:25;right:0.005sh;bottom:0.2sh;").AppendTo(this);
			IAP.StoreManager.ProcessProducts((IAP.StoreInitializationState s)=>{
				if(s == IAP.StoreInitializationState.success){
					if(removed){
						return;
					}
					UnityEngine.Debug.Log("SaleAction "+saleProductID);
					saleProduct = (IAP.Products.Gold)IAP.StoreManager.GetProductByID(saleProductID);
					var metadata = saleProduct.definition.metadata;
					priceLabel.SetText(string.Format(
						"{0} {1}",
						metadata.localizedPriceString,
						metadata.isoCurrencyCode
					));
				}
			});
		}
		
		public override void Update(){
			base.Update();
			if (product == null || product._definition == null) {
				return;
			}
		}
	}
}

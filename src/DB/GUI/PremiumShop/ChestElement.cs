/*
 * Builds one tappable shop tile for a chest: a background, a star, a localized title, a border and
 * a price strip, then loads the chest picture and an animated flare from the "bmp_chests" bundle
 * in a callback. A tap on an unselected tile only plays a sound and calls the onSelect callback
 * given to the constructor. Selection state changes only through Select and Deselect, which swap
 * the background, border and price strip sprites between their plain and ".selected" variants.
 * Each Update scrolls the flare's motion offset once the bundle callback has created the flare.
 */
using DB.Chest;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
namespace DB.GUI.PremiumShop
{
	public class ChestElement : TexturedRect 
	{
		private ChestDescription	_chestData;
		
		private TexturedRect iconBack, priceHolder, icon, chestHolder, flareTexture;
		private Label priceLabel, titleLabel;
		private Border border;
		private System.Action<ChestElement>	onSelect;
		private Atlas atlas;
		/// <summary>
		/// Guards Select and Deselect so that repeated calls do nothing, and makes taps on the
		/// selected tile do nothing.
		/// </summary>
		private bool selected;
		/// <summary>
		/// Only the y component changes, and it cycles from 0 to 1.
		/// </summary>
		private Vector2 flareOffset;
		
		
		public ChestElement(ChestDescription chestData, System.Action<ChestElement> onSelect)
		{
			this.onSelect = onSelect;
			_chestData = chestData;
			atlas = Atlas.Get("shop");
			
			this.Style("width:0.34sh;height:0.3907sh;top:0.08sh;");
			
			iconBack = new TexturedRect().SetSprite(atlas["lot.back"]).Style("width:100%;height:100%;pixel-correction:0,0,0.083,0#sh;").AppendTo(this) as TexturedRect;
			
			new TexturedRect().SetSprite(atlas["lot.star"]).Style("center:0px;top:0.045sh;z-index:5;width:0.27sh;height:0.27sh;").AppendTo(this);
			
			icon = new TexturedRect().Style("z-index:15;center:0px;top:0.065sh;").AppendTo(this) as TexturedRect;
			
			titleLabel = new Label(new Unit(0.060f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
				.SDF_Effect_Stroke(Color.black, 0.4f, 0.8f)
				.SDF_SetThreshold(0.06f, 0.5f)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), LanteTra.UI.Font.FontColorFilling.verticalGradient)
				.Style("width:100%;height:0.09sh;z-index:25;left:0.0sh;top:0.007sh;")
				.AppendTo(this) as Label;
			
			AtlasSprite borderSprite = atlas["lot.border"];
			border = new Border(new Unit(4))
				.SetSprite(borderSprite, new Unit(4))
				.Style("width:100%;height:100%;pixel-correction:-2;z-index:50;")
				.SetOuter()
				.IgnoreEvents()
				.AppendTo(this) as Border;
			
			// The localization key ends with the chest type's integer value.
			titleLabel.SetText(Localization.GetString("shop.chests.name." + (int)chestData.chest.type));
			
			CreatePriceHolder();
			CreateChestPicture();
			
			onTap += OnSlotTap;
		}
		
		public ChestDescription chestData
		{
			get {
				return _chestData;
			}
		}
		
		void OnSlotTap(LanteTra.UI.Element pSender, LanteTra.UI.Event pEvent)
		{
			// A tap on the tile that is already selected plays no sound and fires no callback.
			if (selected) return;
			
			Helpers.PlayClickSound(SoundActionID.tap_common);
			
			onSelect(this);			
		}
		
		
		private void CreateChestPicture()
		{
			// The holder stays hidden until the bundle supplies the opened chest texture.
			chestHolder = new TexturedRect()
				.Style("width:0.24sh;height:0.24sh;center:0px;top:0.05sh;z-index:10;")
					.Hide().AppendTo(this) as TexturedRect;
			
			BundleManager.GetBundle("bmp_chests", bundle =>
			{
				// The bundle may arrive after this tile has been removed, so the callback stops
				// rather than building children on a removed element.
				if (removed) return;
				var chest = chestData.chest;
				
				Texture chestTexture = bundle.GetObject<Texture>(chest.chestModel + "_opened");
				
				chestHolder
					.SetTexture(chestTexture)
						.Show();
				
				flareTexture = new TexturedRect()
					.SetTexture(bundle.GetObject<Texture>("particles_source"))
					.Render_Mask(LanteTra.UI.RMode_Mask.motion)
					.SetMotionTexture(bundle.GetObject<Texture>(chest.chestModel + "_flow"))
					.Style("width:124%;height:62%;center:0px;z-index:10;").SetOuter()
					.AppendTo(chestHolder) as TexturedRect;
					
				
				// Only legend and epic chests get an offset and a tint. Any other type keeps the
				// flare's default placement and colour.
				switch (chest.type)
				{
					case ChestType.shop_legend:
						flareTexture.top = (Unit)new ScreenHeight(-0.02796f);
						flareTexture.center = (Unit)new ScreenHeight(0.00466f);
						flareTexture.color = new Color(1f, 0.9f, 0.72f);
						break;
					case ChestType.shop_epic:
						flareTexture.top = (Unit)new ScreenHeight(-0.029824f);
						flareTexture.center = (Unit)new ScreenHeight(0.006524f);
						flareTexture.color = new Color(1f, 0.72f, 1f);
						break;
				}
			});
		}

		
		
		private void CreatePriceHolder()
		{
			priceHolder = new TexturedRect().SetSprite(atlas["lot.price.holder"]).Style("width:100%;bottom:0px;z-index:20;").AppendTo(this) as TexturedRect;
			
			priceLabel = new Label(new Unit(0.072f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
				.SDF_Effect_Stroke(Color.black, 0.4f, 0.8f)
				.SDF_SetThreshold(0.06f, 0.5f)
				.SetColorFilling(new Color(0.961f, 0.925f, 0.463f), new Color(0.7f, 0.6f, 0.27f), LanteTra.UI.Font.FontColorFilling.verticalGradient)
				.SetEmbedProcess(PriceDrawIcon)
				.Style("width:100%;height:0.09sh;left:-0.01sh;top:-0.001sh;")
				.AppendTo(priceHolder) as Label;
			
			// A nonzero sale shows salePrice as the main price and makes the price strip taller.
			// It also shows the regular price struck through, plus a sale badge.
			if (chestData.sale != 0)
			{
				// The "<* e=gold.huge;>" tag is an embed drawn by PriceDrawIcon, which was
				// registered on this label through SetEmbedProcess.
				priceLabel.SetText(string.Format(Helpers.numberFormat, "<* e=gold.huge;> {0:N}", chestData.salePrice));
				priceHolder.height = (Unit)new ScreenHeight(0.12f);
				
				Label oldPriceLabel = new Label((Unit)new ScreenHeight(0.045f), LanteTra.UI.Font.TextAlign.left, LanteTra.UI.Font.TextVAlign.top)
					.SetText(string.Format(Helpers.numberFormat, "{0:N}", chestData.price))
					.SetAutosize(false, true)
					.SetTextAreaSize(new Vector2(1000f, 30f))
					.Style("height:0.05sh;top:0.065sh;center:0.05sh;color:#ccc;")
					.SetName("OldPrice")
					.AppendTo(priceHolder) as Label;
				
				// A thin red bar across the old price label serves as the strike-through.
				new TexturedRect().Style("width:100%;height:0.004sh;top:0.028sh;color:#f00a;right:0px;").AppendTo(oldPriceLabel);
				
				// The badge sprite key uses the sale's integer value, so a value of 30 looks up
				// "sale.30".
				new TexturedRect().SetSprite(atlas["sale." + (int)chestData.sale]).Style("z-index:25;right:0.005sh;bottom:0.095sh;").AppendTo(this);
			}
			else
			{
				priceLabel.SetText(string.Format(Helpers.numberFormat, "<* e=gold.huge;> {0:N}", chestData.price));
			}
		}
		
		public void Select()
		{
			if (selected) return;
			
			selected = true;
			
			var atlas = Atlas.Get("shop");
			
			iconBack.SetSprite(atlas["lot.back.selected"], SpriteSetMode.textureOnly);
			// The border keeps the same 4-unit size as in the constructor and changes only its
			// sprite.
			border.SetSprite(atlas["lot.border.selected"], new Unit(4));
			priceHolder.SetSprite(atlas["lot.price.holder.selected"], SpriteSetMode.textureOnly);
		}
		
		public void Deselect()
		{
			if (!selected) return;
			
			selected = false; 
			
			var atlas = Atlas.Get("shop");
			
			iconBack.SetSprite(atlas["lot.back"], SpriteSetMode.textureOnly);
			border.SetSprite(atlas["lot.border"], new Unit(4));
			priceHolder.SetSprite(atlas["lot.price.holder"], SpriteSetMode.textureOnly);
		}
		
		void TapAction(LanteTra.UI.Element pSender, LanteTra.UI.Event pEvent)
		{
			
		}
		
		
		public void PriceDrawIcon(TextEmbed embed)
		{
			// Delegates drawing of the price's gold icon to a shared helper, using a fixed factor.
			Helpers.DescIconDrow_Base(embed, 2.43f);
		}
		
		
		public override void Update()
		{
			base.Update();
			
			// The offset grows by 0.1 per second. At 60 fps each frame adds about 0.00167, so one
			// full cycle takes about 10 seconds before y passes 1 and resets to 0.
			flareOffset += new Vector2(0f, Time.deltaTime * 0.1f);
			if (flareOffset.y > 1f) flareOffset.y = 0f;
			// flareTexture stays null until the bundle callback has run.
			if (flareTexture != null) flareTexture.SetMotionOffset(flareOffset);
		}
	}
}

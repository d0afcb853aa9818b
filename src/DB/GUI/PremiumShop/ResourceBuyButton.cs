/*
 * Orange shared-style button that shows a gold price with an embedded gold icon and animates price
 * changes. SetPrice records the old and new values and starts a 0.3-second run in Update. During
 * that run the displayed number counts from the old price to the new one while a green tint
 * blinks. At the end the final price is shown and the tint goes back to plain white.
 */
namespace DB.GUI.PremiumShop {
	public class ResourceBuyButton : DB.GUI.ButtonShared{
		
		int currentPrice;
		static UnityEngine.AnimationCurve colorBlinkAlpha;
		
		public ResourceBuyButton (int price, System.Action tapAction) : base(string.Empty, tapAction, ButtonShared.TextureSprite.roundBig_Orange) {
			
			// The curve is static, so it is built once and shared by every button.
			if(colorBlinkAlpha == null){
				colorBlinkAlpha = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:4.046988:4.046988;0.4:0.9:0:0;0.67:0.9:-0.149224:-0.7000363;1:0:-2.778104:-2.778104");
			}
			
			this.label.SetFontSize(new LanteTra.UI.Unit(0.072f, LanteTra.UI.SUnit.screenHeight)).MakeDynamic().SetEmbedProcess(DescIconDrow).SDF_Effect_Stroke(UnityEngine.Color.black, 0.4f, 0.8f).SDF_SetThreshold(0.06f, 0.5f).SetColorFilling(
				new UnityEngine.Color(0.961f,0.925f,0.463f), 
				new UnityEngine.Color(0.7f,0.6f,0.27f), 
				LanteTra.UI.Font.FontColorFilling.verticalGradient
			).Style("top:0.004sh;height:0.11sh;");
			label.SetText( string.Format(Helpers.numberFormat, "<* e=gold.huge;> {0:N}", price), false );
			
			this.Style("bottom:0px;width:100%;pixel-correction:0,-0.007,-0.007,-0.007#sh;z-index:20;");
			
			currentPrice = price;
		}
		
		public void DescIconDrow (LanteTra.UI.Font.TextEmbed embed) {
			Helpers.DescIconDrow_Base(embed, 2.38f);
		}
		
		int lastPrice;
		
		/// <summary>
		/// lastPrice takes the previous target, not the number on screen, so a call during an
		/// animation restarts counting from the last price that was set.
		/// </summary>
		public void SetPrice (int price) {
			lastPrice = this.currentPrice;
			this.currentPrice = price;
			this.incrementProgress = 0;
			this.label.SetText( string.Format(Helpers.numberFormat, "<* e=gold.huge;> {0:N}", price), false );
			label.Render_Tint(LanteTra.UI.RMode_TintColor.overlay).color = new UnityEngine.Color(0,1,0,0);
			incrementPrice = true;
		}
		
		bool incrementPrice;
		float incrementProgress;
		
		public override void Update(){
			base.Update();
			
			if(incrementPrice){
				this.incrementProgress += UnityEngine.Time.deltaTime;
				// Maps the elapsed time to 0..1 over 0.3 s; for example, going from 100 to 400, at
				// 0.15 s progress is 0.5 and the label shows 250.
				float progress = this.incrementProgress/0.3f;
				if(progress >= 1){
					this.incrementPrice = false;
					label.SetText( string.Format(Helpers.numberFormat, "<* e=gold.huge;> {0:N}", currentPrice), false );
					label.Render_Tint(LanteTra.UI.RMode_TintColor.multiplay).color = new UnityEngine.Color(1,1,1,1);
				}else{
					label.SetText( string.Format(Helpers.numberFormat, "<* e=gold.huge;> {0:N}", (int)UnityEngine.Mathf.Lerp(lastPrice, this.currentPrice, progress)), false );
					label.color = new UnityEngine.Color(0,1,0,colorBlinkAlpha.Evaluate(progress));
				}
			}
		}
		
		public override ButtonShared Disable (bool desabled) {
			base.Disable(desabled);
			if(desabled){
				label.color = new UnityEngine.Color(0.2f, 0.2f, 0.2f);
			}
			return this;
		}
	}
}

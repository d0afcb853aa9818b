/*
 * Shows the player's silver and gold with icons and a bank button in the top bar's right corner.
 * When a balance changes while the segment is visible, a static Incrementor shared by all
 * instances counts the label towards the new value. The label flashes green for a gain or red
 * otherwise, compared with the last recorded amount. When the segment is hidden, the text is set
 * directly, and ShowAction resyncs the labels and recorded amounts with PlayerState.
 */
using DB.GUI.PremiumShop;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using DB.Online;
using Font = LanteTra.UI.Font;
using Color = UnityEngine.Color;

namespace DB.GUI.TopBar
{
	public class RightSegment : TexturedRect
	{
		private readonly TopBar topBar;
		/// <summary>
		/// These are static, so one counter per currency serves every RightSegment; both are
		/// created once in BaseInit.
		/// </summary>
		private static Incrementor silverIncrement;
		private static Incrementor goldIncrement;
		private int lastSilver;
		private int lastGold;
		private Label silverLabel;
		private Label goldLabel;

		public RightSegment(TopBar owner, bool desableShop = false) : base(owner.bakeMaterial)
		{
			topBar = owner;
			BaseInit();
			CreateCurrecyLabel();
			CreateShopButton(desableShop);
		}

		private void BaseInit()
		{
			if(silverIncrement == null)
			{
				silverIncrement = new Incrementor(0.5f);
				goldIncrement = new Incrementor(0.5f);
			}

			SetSprite(topBar.sharedAtlas["topbar.currency"])
			.Style("right:0px;top:0px;z-index:10;")
			.SetName("RightPart");
			this.AppendTo(topBar);
		}

		private void CreateCurrecyLabel()
		{
			var nf = Helpers.numberFormat;

			new TexturedRect()
			.SetSprite(topBar.sharedAtlas["icon.silver.16"])
			.Style("z-index:3;left:0.0486sh;top:0.0118sh;")
			.AppendTo(this);

			silverLabel = new Label(new ScreenHeight(0.027f), Font.TextAlign.right, Font.TextVAlign.top)
				.MakeDynamic()
				.SetLineHeight(1f)
				.SDF_SetThreshold(0.13f, 0.5f)
				.SetText((PlayerState.silver).ToString("N", nf))
				.Style("width:0.1052sh;height:0.0315sh;top:0.005sh;right:0.09sh;z-index:5;")
				.AppendTo(this)
				.SetName("silver") as Label;

			// Seeding the counter with the current balance makes the first smooth change count
			// from it; the same value is recorded as the comparison baseline.
			silverIncrement.SetValue(lastSilver = PlayerState.silver);

			new TexturedRect()
			.SetSprite(topBar.sharedAtlas["icon.gold.16"])
			.Style("z-index:3;left:0.0486sh;top:0.0447sh;")
			.AppendTo(this);

			goldLabel = new Label(new ScreenHeight(0.027f), Font.TextAlign.right, Font.TextVAlign.top)
				.MakeDynamic()
				.SetLineHeight(1f)
				.SDF_SetThreshold(0.13f, 0.5f)
				.SetText((PlayerState.gold).ToString("N", nf))
				.Style("width:0.1052sh;height:0.0315sh;top:0.037sh;right:0.09sh;z-index:5;color:#f8cb43;")
				.AppendTo(this)
				.SetName("gold") as Label;

			goldIncrement.SetValue(lastGold = PlayerState.gold);
		}

		private void CreateShopButton(bool desableShop)
		{
			var shop = new TexturedRect()
			.SetSprite(topBar.sharedAtlas["topbar.bank"])
			.Style("z-index:3;right:0.0078sh;top:0.0039sh;")
			.AppendTo(this);

			// A disabled shop is drawn desaturated and dimmed to 70%, and it gets no tap handler.
			if (desableShop)
			{
				shop.Render_Correction(RMode_Correction.saturation).saturation = 0f;
				shop.color = new Color(0.7f, 0.7f, 0.7f);
			}
			else
			{
				shop.onTap += (s, e) =>
				{
					Shop.OpenShop(ShopPartition.auto);
				};
			}
		}

		protected override void ShowAction()
		{
			base.ShowAction();
			SetSilver(lastSilver = PlayerState.silver);
			SetGold(lastGold = PlayerState.gold);
		}

		public void SilverChanged()
		{
			
			if (this.realVisible == true)
			{
				silverIncrement.SetValueSmooth(PlayerState.silver);
				// The shared counter reports to whichever segment set onUpdate last; SetSilver
				// returns early once this one is removed.
				silverIncrement.onUpdate = SetSilver;

				// Only an increase takes the green branch. A drop or an unchanged amount flashes
				// red (1, 0.5, 0.5) for 0.2 s, holds for 0.4 s and returns to white.
				if (PlayerState.silver > lastSilver)
				{
					silverLabel.StopAnimation(false);
					silverLabel.Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(0.5f, 1.0f, 0.5f)));
					silverLabel.Animate(0.4f, new Delay());
					silverLabel.Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(1.0f, 1.0f, 1.0f)));
				}
				else
				{
					silverLabel.StopAnimation(false);
					silverLabel.Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(1.0f, 0.5f, 0.5f)));
					silverLabel.Animate(0.4f, new Delay());
					silverLabel.Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(1.0f, 1.0f, 1.0f)));
				}

			
			}
			else
			{
				// Hidden (another screen over this one): set directly, as the fuel segment does.
				SetSilver(PlayerState.silver);
			}
			// The baseline advances whether or not the segment is visible, so the next change is
			// compared against this amount.
			lastSilver = PlayerState.silver;
		}

		private void SetSilver(int amount)
		{
			if (removed)
				return;
			silverLabel.SetText((amount).ToString("N", Helpers.numberFormat));
		}

		public void GoldChanged()
		{

			if (this.realVisible == true)
			{
				goldIncrement.SetValueSmooth(PlayerState.gold);
				// Gold follows the same scheme as silver: the shared gold counter drives this
				// label, and the gain check below uses lastGold.
				goldIncrement.onUpdate = SetGold;

				if (PlayerState.gold > lastGold)
				{
					goldLabel.StopAnimation(false);
					goldLabel.Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(0.5f, 1.0f, 0.5f)));
					goldLabel.Animate(0.4f, new Delay());
					goldLabel.Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(1.0f, 1.0f, 1.0f)));
				}
				else
				{
					goldLabel.StopAnimation(false);
					goldLabel.Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(1.0f, 0.5f, 0.5f)));
					goldLabel.Animate(0.4f, new Delay());
					goldLabel.Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(1.0f, 1.0f, 1.0f)));
				}
	
			}
			else
			{
				SetGold(PlayerState.gold);
			}
			lastGold = PlayerState.gold;
		}

		private void SetGold(int amount)
		{
			if (removed)
				return;
			goldLabel.SetText((amount).ToString("N", Helpers.numberFormat));
		}
	}
}

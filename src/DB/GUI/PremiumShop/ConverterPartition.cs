/*
 * Lets the player trade gold for silver in 25-gold steps, at 200 silver per gold and at most 1000
 * gold per trade. A draggable ConvertSlider reports the chosen gold amount through onChanged, and
 * the partition previews the resulting balances and enables the button. Convert applies the trade
 * through PlayerState and resets the slider. The slider's range follows the player's gold through
 * PlayerState.onStateChange, which Remove unsubscribes from.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.UI.Font;
using DB;
using DB.GUI.Popup;
using DB.Progress;
using UnityEngine;
using Color = UnityEngine.Color;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;

namespace DB.GUI.PremiumShop
{
	public class ConverterPartition : Partition
	{
		public class ConvertButton : ButtonShared
		{
			public ConvertButton(System.Action tapAction) : base(Localization.GetString("shop.convert.button"), tapAction, TextureSprite.roundBig_Orange)
			{
				label.SetFontSize(new Unit(0.058f, SUnit.screenHeight)).Style("top:0.0185sh;");
				Style("width:0.50sh;height:0.11sh;");
			}
		}

		public class ConvertSlider : Rect
		{
			private StretchHorizontal reailBack;
			private StretchHorizontal railFront;
			private Label goldLabel;
			private TexturedRect slider;
			private Element bubble;
			/// <summary>
			/// Pixel gap between each end of the element and the usable rail, 0.0394 of screen
			/// height.
			/// </summary>
			private float railOffset;
			/// <summary>
			/// Usable rail width in pixels, set in SetSize as the width minus railOffset at both
			/// ends.
			/// </summary>
			private float railLength;
			/// <summary>
			/// Half the thumb's 0.28sh width, subtracted so the thumb's centre, not its left edge,
			/// sits on the rail position.
			/// </summary>
			private float sliderOffset;
			private int maxSteps;
			/// <summary>
			/// Set during a drag, so a second finger down is ignored until the first touch ends.
			/// </summary>
			private bool fingerBuisy;
			/// <summary>
			/// Step index of the current thumb position; onChanged fires only when the thumb moves
			/// to a different step.
			/// </summary>
			private int lastValue;

			public ConvertSlider(ConverterPartition partition)
			{
				var shop = Atlas.Get("shop");
				var shared = Atlas.Get("shared");

				Style("height:0.1078sh;");
				
				reailBack = new StretchHorizontal(new ScreenHeight(0.0078f)).SetSprite(shop["convert.rail.back"], new Unit(6)).Style("width:100%;middle:0px;z-index:5;").AppendTo(this) as StretchHorizontal;
				railFront = new StretchHorizontal(new ScreenHeight(0.0078f)).MakeDynamic().SetSprite(shop["convert.rail.front"], new Unit(6)).Style("width:0.3sh;;middle:0px;").AppendTo(reailBack) as StretchHorizontal;
				slider = new TexturedRect().SetSprite(shop["convert.slider.back"]).Style("middle:0px;width:0.28sh;height:0.28sh;left:0.16sh;color:#fff0;").IgnoreEvents().SetOuter(partition).AppendTo(this) as TexturedRect;
				var sliderFront = new TexturedRect().SetSprite(shop["convert.slider.front"]).Style("middle:0px;center:0px;z-index:15;").AppendTo(slider);

				bubble = new TexturedRect().SetSprite(shop["convert.slider.bubble"]).SetOuter(partition).Style("left:-0.02sh;top:-0.02sh;").AppendTo(slider);
				var icon = new TexturedRect().SetSprite(shared["icon.gold.45"]).Style("left:0.01sh;top:0.012sh;").AppendTo(bubble);

				goldLabel = new Label(new ScreenHeight(0.065f), TextAlign.left, TextVAlign.top)
					.SetColorFilling(new Color(0.961f, 0.925f, 0.463f), new Color(0.7f, 0.6f, 0.27f), FontColorFilling.verticalGradient)
					.SetText("0")
					.Style("width:100%;height:100%;left:0.078sh;top:-0.002sh;").AppendTo(bubble) as Label;
			
				OnFingerDown(FingerDown);
				var h = LanteTra.UI.GUI.screenHeight;
				railOffset = h * 0.0394f;
				sliderOffset = h * 0.14f;

				slider.left = new Unit(railOffset - sliderOffset);
				railFront.width = new Unit(railOffset);
			}

			public event System.Action<int> onChanged;

			public void SetMaxValue(int maxValue)
			{
				// Integer division drops the remainder. 1000 gold gives 40 steps and 130 gives 5.
				// Under 25 gives 0, so every drag rounds to step 0.
				maxSteps = maxValue / 25;
			}

			public override Element SetSize(Vector2 v2NS)
			{
				railLength = v2NS.x - railOffset - railOffset;

				return base.SetSize(v2NS);
			}

			public void Reset()
			{
				slider.left = new Unit(railOffset - sliderOffset);
				railFront.width = new Unit(railOffset);

				lastValue = 0;
				goldLabel.SetText("0");

				// Reporting 0 lets listeners clear their preview, as a drag back to the start
				// would.
				if (onChanged != null)
					onChanged(0);
			}

			private void FingerDown(Element sender, Event evnt)
			{
				if (fingerBuisy == true)
					return;
				
				fingerBuisy = true;
				
				// The thumb back starts fully transparent, fades in for the drag and fades out
				// again in onEnded.
				slider.StopAnimation().Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(1, 1, 1, 1)));

				var touchState = evnt.touchState;

				// These handlers are attached to this touch's own state, so they follow only the
				// finger that started the drag.
				touchState.onUpdate += f =>
								{
					// Maps the finger's x to 0..1 along the rail, then rounds to the nearest step.
					// With 40 steps, pos 0.51 gives step 20, which snaps pos to 0.5 and reports
					// 500 gold.
					float pos = (f.position.x - v2Position.x - railOffset) / railLength;
					if (pos < 0)
						pos = 0;

					if (pos > 1)
						pos = 1;

					int x = (int)(maxSteps * pos + 0.5f);

					if (x != lastValue)
					{
						lastValue = x;

						pos = (float)x / maxSteps;

						slider.left = new Unit(railOffset - sliderOffset + railLength * pos);
						railFront.width = new Unit(railOffset + railLength * pos);

						goldLabel.SetText((lastValue * 25).ToString("N", Helpers.numberFormat));

						if (onChanged != null)
							onChanged(x * 25);
					}
				};

				touchState.onEnded += f =>
								{
					slider.StopAnimation().Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(1, 1, 1, 0)));

					fingerBuisy = false;

				};
			}	
		}

		private ConvertSlider slider;
		private Label resultSilverLabel;
		private Label resultGoldLabel;
		private ConvertButton convertButton;
		/// <summary>
		/// Gold amount from the last slider report; Convert uses this rather than reading the
		/// slider.
		/// </summary>
		private int lastConvertAmount;

		public ConverterPartition(Shop owner) : base(owner, ShopPartition.silver)
		{
			var shared = Atlas.Get("shared");
			var shop = Atlas.Get("shop");

			var descLabel = new Label(new ScreenHeight(0.05f), TextAlign.center, TextVAlign.top)
				.SetColorFilling()
				.SetEmbedProcess(CourceIconDraw)
				.SetText(Localization.GetString("shop.convert.cource"))
				.Style("width:100%;height:0.07sh;top:0.02sh;center:0px;").AppendTo(this);

			var resultLabel = new Label(new ScreenHeight(0.06f), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("shop.convert.result")).Style("width:100%;height:0.07sh;top:0.133sh;color:#ccc;").AppendTo(this);

			var result = new TexturedRect().SetSprite(shop["convert.result.back"]).Style("width:0.9631sh;height:0.1210sh;center:0px;top:0.24007sh;").AppendTo(this);

			new TexturedRect().SetSprite(shared["icon.silver.45"]).Style("left:0.22sh;top:0.03sh;").AppendTo(result);
			resultSilverLabel = new Label(new ScreenHeight(0.065f), TextAlign.left, TextVAlign.top).SetText(PlayerState.silver.ToString("N", Helpers.numberFormat)).Style("top:0.015sh;left:0.29sh;width:0.4sh;").AppendTo(result) as Label;

			new TexturedRect().SetSprite(shared["icon.gold.45"]).Style("left:0.56sh;top:0.03sh;").AppendTo(result);
			resultGoldLabel = new Label(new ScreenHeight(0.065f), TextAlign.left, TextVAlign.top)
				.SetColorFilling(new Color(0.961f, 0.925f, 0.463f), new Color(0.7f, 0.6f, 0.27f), FontColorFilling.verticalGradient)
				.SetText(PlayerState.gold.ToString("N", Helpers.numberFormat)).Style("top:0.015sh;left:0.63sh;width:0.4sh;").AppendTo(result) as Label;

			// The slider must exist before UpdateSliderRange calls it. That call only sets the
			// step count, so SliderChanged, which needs convertButton, does not run yet.
			slider = new ConvertSlider(this).Style("width:100%;pixel-correction:0,0.16,0,0.16#sh;top:0.52sh;").AppendTo(this) as ConvertSlider;
			slider.onChanged += SliderChanged;
			UpdateSliderRange();

			convertButton = new ConvertButton(Convert).Disable().Style("center:0px;top:0.67sh;").AppendTo(this) as ConvertButton;

			// This is a static event, so the handler stays registered until Remove unsubscribes
			// it.
			PlayerState.onStateChange += PlayerStateChanged;
		}

		public void CourceIconDraw(TextEmbed embed)
		{
			Helpers.DescIconDrow_Base(embed, 1.7f);
		}

		void PlayerStateChanged(PlayerState.State state, int delta)
		{
			// Silver changes need nothing here; a gold change can move the slider's upper limit.
			switch (state)
			{
				case PlayerState.State.silver:
					break;

				case PlayerState.State.gold:
					UpdateSliderRange();
					break;
			}
		}

		void SliderChanged(int amount)
		{
			lastConvertAmount = amount;

			// Preview only, with no balance change. For 500 gold, the labels show current silver
			// plus 100,000 and current gold minus 500.
			int  silverAmount = amount * 200;
			int goldAmount = -amount;

			resultSilverLabel.SetText((PlayerState.silver + silverAmount).ToString("N", Helpers.numberFormat));
			resultGoldLabel.SetText((PlayerState.gold + goldAmount).ToString("N", Helpers.numberFormat));

			convertButton.Disable(amount == 0);
		}

		private void Convert()
		{
			if (lastConvertAmount == 0)
				return;

			// Gold may have dropped since the range was set, so the shortfall is checked again and
			// passed to NeedMoreGold.
			if (lastConvertAmount > PlayerState.gold)
			{
				new NeedMoreGold(lastConvertAmount - PlayerState.gold, true);
				return;
			}

			// Integer division logs the amount rounded down to a multiple of 100, so 275 is logged
			// as 200.
			Metrics.LogEvent("premShop", new MetricEventParam("silver", new MetricEventParam("convert", (lastConvertAmount / 100 * 100))));

			int silverAmount = lastConvertAmount * 200;
			int goldAmount = -lastConvertAmount;
			PlayerState.AddSilver(silverAmount, CurrencyStream.in_silver_convert);
			PlayerState.AddGold(goldAmount);

			resultSilverLabel.SetText(PlayerState.silver.ToString("N", Helpers.numberFormat));
			resultGoldLabel.SetText(PlayerState.gold.ToString("N", Helpers.numberFormat));

			lastConvertAmount = 0;
			// Reset fires onChanged(0), which runs SliderChanged again and disables the button.
			slider.Reset();

			Helpers.PlayClickSound(SoundActionID.money_spend);
		}

		private void UpdateSliderRange()
		{
			int gold = PlayerState.gold;

			// Caps one trade at 1000 gold, which is 40 slider steps.
			if (gold > 1000)
				gold = 1000;

			slider.SetMaxValue(gold);
		}

		public override void Remove()
		{
			PlayerState.onStateChange -= PlayerStateChanged;

			base.Remove();
		}
	}
}

/*
 * Shows a premium account's recurring reward of chips and gold, sized by account tier, and
 * switches between a countdown and a claim button as time passes. Update compares nextReward with
 * Application.localTime every frame, restyles elements only when the state changes, and rewrites
 * the timer text only when the remaining seconds change. The claim button adds the gold and chips
 * and then calls GetAccauntReward; once nextReward lies in the future again, Update switches back
 * to the timer.
 */
namespace DB.GUI.Popup
{
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using Font = LanteTra.UI.Font;

	public class PremiumAccauntReward : NotificatorBase
	{
		Atlas atlas;
		Label windowText;
		NotificationButtonGreen showButton;
		int chipsCount;
		int goldCount;
		/// <summary>
		/// Last second count shown; -1 differs from any positive count, so the first countdown
		/// value is always written.
		/// </summary>
		int lastCD = -1;
		Label timerLabel;
		bool tankFull;
		/// <summary>
		/// Starts as unknown so the first Update always differs from it and calls UpdateState; the
		/// timer and button are created hidden until then.
		/// </summary>
		RewardState rewardState = RewardState.unknown;

		public PremiumAccauntReward() : base(Localization.GetString("premiumAccaunt.popup.title"))
		{
			// Stores the current in-game time in the rate-request timestamp as soon as the popup
			// is built.
			Progress.MetaData.GameMetaData.rateGame.lastRateRequest = Progress.Statistics.ingameTime;

			this.windowBack.width = new ScreenHeight(0.95f);
			this.windowBack.height = new ScreenHeight(0.463f);

			this.atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			Element gg = new TexturedRect()
				.SetSprite(this.atlas["rate.girl"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("bottom:0.003sh;left:-0.012sh;z-index:50;")
				.SetOuter(this)
				.AppendTo(this._container);


			// Any other account type leaves both counts at 0, so the slots show x0.
			switch (Progress.PlayerState.accauntType)
			{
				case Progress.AccauntType.silver:
					chipsCount = 2;
					goldCount = 5;
					break;

				case Progress.AccauntType.gold:
					chipsCount = 3;
					goldCount = 10;
					break;
			}
			// RewardSlot sets only the top offset, so each slot gets its own fixed left offset
			// here.
			Element chip = RewardSlot("premium.reward.chip", chipsCount);
			chip.left = new ScreenHeight(0.3547f);

			Element gold = RewardSlot("premium.reward.gold", goldCount);
			gold.left = new ScreenHeight(0.5824f);

			CreateTimerLabel();
			CreateRewardButton();

			Environment.current.PushEscapeAction(() =>
			{
				this.Close();
				return false;
			});
		}

		/// <summary>
		/// Builds one reward cell: slot background, centred icon and an xN count label in its
		/// bottom-right corner.
		/// </summary>
		Element RewardSlot(string sprite, int count)
		{
			Element slot = new TexturedRect()
				.SetSprite(this.atlas["premium.reward.slot"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("top:0.12sh;")
				.AppendTo(this.container);

			Element icon = new TexturedRect()
				.SetSprite(this.atlas[sprite], SpriteSetMode.textureAndSize, 0, 0)
				.Style("center:0px;middle:-0.01sh;")
				.AppendTo(slot);

			Element lab = new Label(new ScreenHeight(0.05f), Font.TextAlign.left, Font.TextVAlign.top)
				.SetText("x" + count)
				.Style("width:0.07sh;height:0.065sh;right:0px;bottom:0px;")
				.AppendTo(slot);

			return slot;
		}

		void CreateRewardButton()
		{
			this.showButton = new NotificationButtonGreen(
				Localization.GetString("premiumAccaunt.window.getBonus"),
				ButtonTap)
				.Style("top:0.34sh;left:0.34sh;width:0.470sh;")
				.AppendTo(this._container)
				.Hide() as NotificationButtonGreen;
		}

		void CreateTimerLabel()
		{
			this.timerLabel = new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.top, null)
				.SetLineHeight(0.9f)
				.Style("width:0.8sh;left:0.175sh;height:0.06sh;bottom:0.06sh;")
				.AppendTo(this._container)
				.Hide() as Label;
		}

		/// <summary>
		/// Re-checks the account type at tap time, since the counts were fixed when the popup
		/// opened.
		/// </summary>
		void ButtonTap()
		{
			if (Progress.PlayerState.accauntType == Progress.AccauntType.none)
			{
				return;
			}
			Progress.PlayerState.AddGold(goldCount);
			Roulette.RouletteDataManager.AddChips(chipsCount);

			Progress.PlayerState.GetAccauntReward();
		}

		void UpdateState(RewardState newState)
		{
			this.rewardState = newState;
			switch (newState)
			{
				case RewardState.timer:
					this.timerLabel.Show();
					this.showButton.Hide();
					break;

				case RewardState.available:
					this.timerLabel.Hide();
					this.showButton.Show();
					break;
			}
		}

		public override void Update()
		{
			base.Update();

			RewardState newState = RewardState.unknown;
			// A reward due exactly at the current time counts as available.
			if (Progress.PlayerState.nextReward <= Application.localTime)
			{
				newState = RewardState.available;
			}
			else
			{
				newState = RewardState.timer;
			}

			if (newState != this.rewardState)
			{
				UpdateState(newState);
			}

			if (newState == RewardState.timer)
			{
				// Positive here, because the timer state means nextReward is later than localTime.
				int secondsLeft = Progress.PlayerState.nextReward - Application.localTime;

				if (secondsLeft != lastCD)
				{
					if (secondsLeft <= 0)
					{
						lastCD = secondsLeft;
					}
					else
					{
						lastCD = secondsLeft;

						// Example: 3725 seconds gives 1 hour, leaving 125, which is 2 minutes and
						// 5 seconds.
						int hours = secondsLeft / 3600;
						secondsLeft = secondsLeft % 3600;
						int mins = secondsLeft / 60;
						int sec = secondsLeft % 60;

						this.timerLabel.SetText(Localization.GetFormatetString("premiumAccaunt.window.timer", hours, mins, sec));
					}
				}
			}
		}

		public override void Remove()
		{
			Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}

		enum RewardState
		{
			unknown,
			available,
			timer
		}
	}
}

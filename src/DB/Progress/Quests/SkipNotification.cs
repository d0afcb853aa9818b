namespace DB.Progress.Quests
{
	using System;
	using LanteTra;
	using LanteTra.UI;
	using DB.GUI;
	using DB.GUI.Popup;
	using Environment = LanteTra.Environment;
	using Font = LanteTra.UI.Font;

	/// <summary>
	/// Asks whether to skip a quest step for gold (the step's current skip price). Skipping with
	/// enough gold takes the gold, completes the step and runs onSkiped; with too little gold the
	/// window gives way to the "need more gold" popup. Closing changes nothing.
	/// </summary>
	public class SkipNotification : NotificatorBase
	{
		readonly QuestStep step;
		readonly Action onSkiped;
		readonly int price;

		public SkipNotification(QuestStep step, Action onSkiped) : base(Localization.GetString("popup.skipStep.title"), null, true)
		{
			this.step = step;
			this.onSkiped = onSkiped;
			price = step.realSkipPrice;

			this.zIndex = 350;
			this.windowBack.width = new ScreenHeight(0.7f);
			this.windowBack.height = new ScreenHeight(0.4052f);

			Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			new Label(new ScreenHeight(0.05f), Font.TextAlign.center, Font.TextVAlign.middle, null)
				.SetColorFilling()
				.SetText(Localization.GetFormatetString("popup.skipStep.text", step.name, price))
				.Style("top:0.07sh;width:90%;height:0.1842sh;center:0px;z-index:10;")
				.AppendTo(this._container);

			new NotificationButtonGreen(Localization.GetFormatetString("popup.skipStep.skip", price), SkipTap)
				.Style("bottom:0.02sh;center:0.16sh;width:0.25sh;z-index:10;")
				.AppendTo(this._container);

			new NotificationButtonBlue(Localization.GetString("popup.skipStep.close"), Close)
				.Style("bottom:0.02sh;center:-0.16sh;width:0.25sh;z-index:10;")
				.AppendTo(this._container);

			Environment.current.PushEscapeAction(() =>
			{
				this.Close();
				return false;
			});
		}

		void SkipTap()
		{
			if (step.complited || !step.skipAvailable)
			{
				Close();
				return;
			}
			if (PlayerState.gold < price)
			{
				Close();
				new NeedMoreGold(price - PlayerState.gold, true);
				return;
			}
			PlayerState.AddGold(-price);
			step.Skip();
			Close();
			if (onSkiped != null)
				onSkiped();
		}

		public override void Remove()
		{
			Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}
	}
}

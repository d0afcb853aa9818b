/*
 * Builds one row for a quest step: a bordered box with the step name, a progress text, a fill bar
 * and a state button on the right. The fill bar's width comes from step.progress. The button's
 * sprite depends on the step's state: completed, skippable or not skippable. Only skippable steps
 * that are not yet completed get a tap handler and a price label. A tap opens a SkipNotification
 * with Skiped as its callback, and Skiped redraws the row as completed.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Progress.Quests;
using Font = LanteTra.UI.Font;
using Event = LanteTra.UI.Event;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage.Quests.Content
{
	public class StepHolder : Border
	{
		TexturedRect button;
		TexturedRect progresFill;
		Label progress_label;
		QuestStep step;

		public StepHolder(QuestStep step) : base(new ScreenHeight(0.0039f))
		{
			var atlas = Atlas.Get("quests");
			this.step = step;
			SetSprite(atlas["step.border.progress"], new Unit(3));
			Style("width:100%;height:0.0934sh;z-index:10;");

			Label titelLabel = new Label(new ScreenHeight(0.039f), Font.TextAlign.center, Font.TextVAlign.top).SetText(step.name).SetColorFilling(new Color(0.596f, 0.596f, 0.596f), Font.FontColorFilling.solid).Style("width:100%;height:0.04sh;top:-0.002sh;").AppendTo(this) as Label;

			// step.progress is used as a fraction of the bar: 0.4 gives a fill 40% wide.
			float relProg = step.progress;
			progress_label = new Label(new ScreenHeight(0.045f), Font.TextAlign.center, Font.TextVAlign.top).SetText(step.prorgessString).Style("width:100%;height:0.046sh;top:0.035sh;").AppendTo(this) as Label;

			// Holder for the fill bar. The negative z-index keeps the fill behind the labels and
			// the button.
			var progs_holder = new Rect().Style("width:100%;height:100%;z-index:-9;pixel-correction:0,0.0932,0,0#sh;").AppendTo(this);
			progresFill = new TexturedRect().Style("color:#071419a7;height:100%;").AppendTo(progs_holder) as TexturedRect;
			progresFill.width = new Percent(relProg * 100f);

			button = new TexturedRect().Style("width:0.0934sh;height:0.0934sh;right:0px;z-index:5;").AppendTo(this) as TexturedRect;

			if(step.complited)
			{
				button.SetSprite(atlas["step.state.complited"], SpriteSetMode.textureOnly, 0, 0);
				SetSprite(atlas["step.border.complited"], new Unit(3));
				progress_label.color = new Color(0.215f, 0.698f, 0.282f);
			}
			else
			{
				SetSprite(atlas["step.border.progress"], new Unit(3));
				if(step.skipAvailable)
				{
					button.SetSprite(atlas["step.state.skip"], SpriteSetMode.textureOnly, 0, 0);

					new Label(new ScreenHeight(0.035f), Font.TextAlign.center, Font.TextVAlign.top).SetText(step.realSkipPrice.ToString()).Style("width:0.054sh;height:0.046sh;top:0.045sh;left:0.039sh;color:#f8cb43;").AppendTo(button);
					// Only this branch subscribes to taps, so completed and non-skippable rows
					// ignore them.
					button.onTap += SkipTap;
				}
				else
				{
					button.SetSprite(atlas["step.state.noskip"], SpriteSetMode.textureOnly, 0, 0);
				}
			}
		}

		void SkipTap(Element pSender, Event pEvent)
		{
			// The step is checked again when tapped, because its state may have changed after the
			// row was built.
			if(step.complited || !step.skipAvailable)
				return;

			// The row changes only if SkipNotification later invokes Skiped.
			new SkipNotification(step, Skiped);
		}

		/// <summary>
		/// Redraws the row as completed. The fill is forced to 100% here instead of being read back
		/// from step.progress.
		/// </summary>
		void Skiped()
		{
			var atlas = Atlas.Get("quests");
			progresFill.width = new Percent(100);
			SetSprite(atlas["step.border.complited"], new Unit(3));
			// Empty() runs on the button, which is where the skip price label was appended.
			button.SetSprite(atlas["step.state.complited"], SpriteSetMode.textureOnly, 0, 0).Empty();
			// The progress text is re-read from the step, so it shows the value after the skip.
			progress_label.SetText(step.prorgessString).color = new Color(0.215f, 0.698f, 0.282f);
		}
	}
}

using System.Globalization;
using DB.Progress.Quests;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage.Quests.Content
{
	/// <summary>
	/// Right side of the quest menu: the selected quest's name, its steps (one StepHolder each)
	/// and, while the quest can be carried out, a button that starts it.
	/// </summary>
	public class ContentHolder : Rect
	{
		readonly QuestTB toolkit;
		readonly Label titleLabel;
		readonly Rect stepsHolder;
		Element executeButton;

		public ContentHolder(QuestTB toolkit)
		{
			this.toolkit = toolkit;
			SetName("QuestContent");
			Style("width:0.95sh;height:0.7sh;top:0.14sh;right:0.05sh;");
			AppendTo(toolkit.container);

			titleLabel = new Label(new ScreenHeight(0.05f), Font.TextAlign.center, Font.TextVAlign.top)
				.Style("width:100%;height:0.06sh;top:0px;")
				.AppendTo(this) as Label;

			stepsHolder = new Rect()
				.Style("width:100%;height:0.5sh;top:0.08sh;")
				.AppendTo(this) as Rect;
		}

		public void SetQuest(VisibleQuest quest)
		{
			stepsHolder.Empty();
			if (executeButton != null)
			{
				executeButton.Remove();
				executeButton = null;
			}
			if (quest == null)
			{
				titleLabel.SetText(string.Empty);
				return;
			}

			titleLabel.SetText(quest.name);
			QuestStep[] steps = quest.steps;
			if (steps != null)
			{
				for (int i = 0; i < steps.Length; i++)
				{
					Element holder = new StepHolder(steps[i]).AppendTo(stepsHolder);
					holder.top = new ScreenHeight(i * 0.105f);
				}
			}

			if (quest.state != QuestState.complited && quest.executingAllow)
			{
				VisibleQuest target = quest;
				executeButton = new NotificationButton(Localization.GetString("quest.gui.begin"), () =>
				{
					if (target.executingAllow)
						target.BeginExecution();
				}).Style("center:0px;bottom:0px;").AppendTo(this);
			}
		}

		/// <summary>Moves the content aside so Activation can slide it in.</summary>
		public void PrepareToFade()
		{
			right = new ScreenHeight(-1f);
		}

		public void Activation()
		{
			Animate(0.25f, CurvesPrefab.smoothStop, new LanteTra.UI.Animations.Right(0.05f));
		}
	}
}

using System;
using DB.Cards;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;

namespace DB.GUI
{
	/// <summary>
	/// A big reward card: a back (the shirt) and a face showing the reward's small card. It turns
	/// about its vertical axis: SetCardRotation(0) shows the face, pi the shirt. OpenCard turns it
	/// face up and gives the reward; opening-method icons (free, gold, video) sit on the shirt
	/// until then.
	/// </summary>
	public class BigCard : TexturedRect
	{
		public readonly ProgressReward reward;
		/// <summary>The reward's small card, shown on the face.</summary>
		public readonly SmallCard cardInfo;

		readonly TexturedRect face;
		readonly TexturedRect shirt;
		TexturedRect methodIcon;

		float rotation;
		float zoom = 1f;
		bool opened;

		// The turn animation: from one rotation to another over a time.
		float turnFrom, turnTo, turnTime, turnLength;
		bool turning;
		float pulseTime = -1f;

		const float turnDuration = 0.3f;
		const float pulseDuration = 0.4f;

		public static BigCard CreateElement(ProgressReward reward)
		{
			return new BigCard(reward);
		}

		public BigCard(ProgressReward reward)
		{
			if (reward == null)
				throw new ArgumentNullException("reward");
			this.reward = reward;
			SetName("BigCard");
			Style("width:0.24sh;height:0.34sh;color:#fff0;");

			face = new TexturedRect()
				.Style("width:100%;height:100%;color:#e6e9ee;")
				.IgnoreEvents(true)
				.AppendTo(this) as TexturedRect;
			cardInfo = SmallCard.CreateElement(reward);
			cardInfo.Style("center:0px;middle:0px;").IgnoreEvents(true).AppendTo(face);
			// Small cards start hidden, icon included: on the big card they show with its face.
			cardInfo.Show();
			cardInfo.EachChildren(child => child.Show());

			shirt = new TexturedRect()
				.Style("width:100%;height:100%;color:#1d3d63;")
				.IgnoreEvents(true)
				.AppendTo(this) as TexturedRect;
			new Label(new ScreenHeight(0.09f), Font.TextAlign.center, Font.TextVAlign.middle)
				.SetText("?")
				.Style("width:100%;height:100%;color:#6dcff6;")
				.IgnoreEvents(true)
				.AppendTo(shirt);

			SetCardRotation(0f);
		}

		public bool cardOpend
		{
			get { return opened; }
		}

		/// <summary>Turns the card face up and gives its reward, once.</summary>
		public void OpenCard(CardSource source)
		{
			if (opened)
				return;
			opened = true;
			if (methodIcon != null)
			{
				methodIcon.Remove();
				methodIcon = null;
			}
			TurnTo(0f);
			DB.Events.Manager.Resource_CardOpened(reward, source);
			reward.ApplayReward();
		}

		/// <summary>Shows the shirt at once.</summary>
		public void TurnToShirt()
		{
			turning = false;
			SetCardRotation(Mathf.PI);
		}

		/// <summary>Rotation about the vertical axis in radians: 0 is face up, pi is the shirt.</summary>
		public void SetCardRotation(float angle)
		{
			rotation = angle;
			float cos = Mathf.Cos(angle);
			bool faceUp = cos >= 0f;
			if (faceUp)
			{
				face.Show();
				shirt.Hide();
			}
			else
			{
				face.Hide();
				shirt.Show();
			}
			ApplyScale();
		}

		public void SetCardZoom(float zoom)
		{
			this.zoom = zoom;
			ApplyScale();
		}

		/// <summary>The card appears: shown and faded in.</summary>
		public void FadeCardIn()
		{
			Show();
			FadeIn(0.25f);
		}

		/// <summary>A short pulse drawing the eye to the reward once the card has landed.</summary>
		public void AnimateProgress()
		{
			pulseTime = 0f;
		}

		/// <summary>Marks on the shirt how the card can be opened: free, for 40 gold, or for a video.</summary>
		public void CreateOpeningMethodIcon(CardOpenMethod method)
		{
			if (opened)
				return;
			if (methodIcon != null)
				methodIcon.Remove();
			string text;
			switch (method)
			{
				case CardOpenMethod.gold: text = "40"; break;
				case CardOpenMethod.video: text = ">"; break;
				default: text = Localization.GetStringOrNull("race.ending.bonuscard.free") ?? "Free"; break;
			}
			methodIcon = new TexturedRect()
				.Style("width:0.16sh;height:0.06sh;center:0px;bottom:0.02sh;color:#0008;z-index:5;")
				.IgnoreEvents(true)
				.AppendTo(shirt) as TexturedRect;
			Color textColor = method == CardOpenMethod.gold ? new Color(0.97f, 0.8f, 0.26f) : Color.white;
			Label label = new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.middle)
				.SetText(text)
				.Style("width:100%;height:100%;")
				.IgnoreEvents(true)
				.AppendTo(methodIcon) as Label;
			label.color = textColor;
		}

		void TurnTo(float angle)
		{
			turnFrom = rotation;
			turnTo = angle;
			turnTime = 0f;
			turnLength = turnDuration;
			turning = true;
		}

		void ApplyScale()
		{
			float pulse = 1f;
			if (pulseTime >= 0f)
				pulse = 1f + 0.08f * Mathf.Sin(Mathf.Clamp01(pulseTime / pulseDuration) * Mathf.PI);
			scale = new Vector2(Mathf.Abs(Mathf.Cos(rotation)) * zoom * pulse, zoom * pulse);
		}

		public override void Update()
		{
			base.Update();
			float dt = Time.deltaTime;
			if (turning)
			{
				turnTime += dt;
				float t = Mathf.Clamp01(turnTime / turnLength);
				SetCardRotation(Mathf.Lerp(turnFrom, turnTo, t));
				if (t >= 1f)
					turning = false;
			}
			if (pulseTime >= 0f)
			{
				pulseTime += dt;
				if (pulseTime >= pulseDuration)
					pulseTime = -1f;
				ApplyScale();
			}
		}
	}
}

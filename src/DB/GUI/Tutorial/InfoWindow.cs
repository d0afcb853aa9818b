using System;
using System.Globalization;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Tutorial
{
	/// <summary>
	/// Tutorial hint: a dark box with a text and an arrow on one of its sides pointing at what the
	/// player should tap. It adds itself to the GUI root; callers place it with Style. The arrow
	/// can bob towards its target (StartArrawAnimation). RemoveInfo fades it out and removes it.
	/// </summary>
	public class InfoWindow : TexturedRect
	{
		const float arrowSize = 0.04f;
		const float fontSize = 0.034f;
		const float padding = 0.02f;

		readonly Label label;
		Rect arrow;
		ArrowSide arrowSide = ArrowSide.bottom;
		ArrowPosition arrowPosition = ArrowPosition.middle;
		bool arrowVisible;
		bool arrowAnimated;
		float animationTime;
		float boxWidth = 0.7f;
		float boxHeight = 0.1f;

		public InfoWindow()
		{
			SetName("InfoWindow");
			Style("width:0.7sh;height:0.1sh;z-index:160;color:#101418e6;");
			// Like the tutorial's action icons it only points: taps pass through it to what lies under it.
			IgnoreEvents(true);

			label = new Label(fontSize.sh(), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.middle)
				.SetMultyline(true)
				.Style("center:0px;middle:0px;color:#fff;")
				.IgnoreEvents(true)
				.AppendTo(this) as Label;

			AppendToRoot();
		}

		/// <summary>Sets the text; width is the box width in screen heights, the height follows the lines the text needs.</summary>
		public InfoWindow SetText(string text, float width)
		{
			if (text == null)
				text = string.Empty;
			boxWidth = width;
			float textWidth = Mathf.Max(0.05f, width - padding * 2f);
			// About half a font size per character: the lines the text wraps into at this width.
			int lines = Mathf.Max(1, Mathf.CeilToInt(text.Length * fontSize * 0.5f / textWidth));
			foreach (char c in text)
				if (c == '\n')
					lines++;
			boxHeight = lines * fontSize * 1.25f + padding * 2f;

			this.width = width.sh();
			height = boxHeight.sh();
			label.width = textWidth.sh();
			label.height = (boxHeight - padding * 2f).sh();
			label.SetTextAreaSize(new Vector2(textWidth * LanteTra.UI.GUI.screenHeight, (boxHeight - padding * 2f) * LanteTra.UI.GUI.screenHeight));
			label.SetText(text);
			if (arrowVisible)
				PlaceArrow(0f);
			return this;
		}

		public InfoWindow SetTextColor(Color color)
		{
			label.color = color;
			return this;
		}

		/// <summary>Shows the arrow on a side of the box, at its beginning (left/top), middle or end.</summary>
		public InfoWindow SetArrow(ArrowSide side, ArrowPosition position)
		{
			arrowSide = side;
			arrowPosition = position;
			arrowVisible = true;
			// A new pointer each time: its anchors (left/top, right/bottom…) differ from side to side.
			if (arrow != null)
				arrow.Remove();
			arrow = CreateArrow();
			PlaceArrow(0f);
			return this;
		}

		/// <summary>The arrow bobs towards what it points at until the hint is removed.</summary>
		public InfoWindow StartArrawAnimation()
		{
			arrowAnimated = true;
			animationTime = 0f;
			return this;
		}

		/// <summary>Fades the hint out and removes it.</summary>
		public void RemoveInfo()
		{
			if (removed)
				return;
			arrowAnimated = false;
			FadeRemove(0.25f);
		}

		public override void Update()
		{
			base.Update();
			if (!arrowAnimated || !arrowVisible || removed)
				return;
			animationTime += Time.deltaTime;
			// Half a cycle a second, up to a third of the arrow's size towards the target.
			PlaceArrow(Mathf.Abs(Mathf.Sin(animationTime * Mathf.PI)) * arrowSize / 3f);
		}

		/// <summary>A square turned by 45 degrees, half of it out of the box, makes the pointer.</summary>
		Rect CreateArrow()
		{
			Rect pointer = new Rect()
				.Style("color:#101418e6;")
				.IgnoreEvents(true)
				.SetOuter(true)
				.AppendTo(this) as Rect;
			pointer.width = arrowSize.sh();
			pointer.height = arrowSize.sh();
			pointer.rotationAngle = 45f;
			return pointer;
		}

		void PlaceArrow(float offset)
		{
			float along;
			float length = arrowSide == ArrowSide.top || arrowSide == ArrowSide.bottom ? boxWidth : boxHeight;
			switch (arrowPosition)
			{
				case ArrowPosition.begin: along = Mathf.Min(length * 0.5f, arrowSize * 1.5f); break;
				case ArrowPosition.end: along = Mathf.Max(length * 0.5f, length - arrowSize * 1.5f); break;
				default: along = length * 0.5f; break;
			}
			float start = along - arrowSize * 0.5f;
			float outside = -arrowSize * 0.5f - offset;
			switch (arrowSide)
			{
				case ArrowSide.top:
					arrow.style = Format("left:{0}sh;top:{1}sh;", start, outside);
					break;
				case ArrowSide.bottom:
					arrow.style = Format("left:{0}sh;bottom:{1}sh;", start, outside);
					break;
				case ArrowSide.left:
					arrow.style = Format("top:{0}sh;left:{1}sh;", start, outside);
					break;
				default:
					arrow.style = Format("top:{0}sh;right:{1}sh;", start, outside);
					break;
			}
		}

		static string Format(string template, float a, float b)
		{
			return string.Format(CultureInfo.InvariantCulture, template, a, b);
		}
	}
}

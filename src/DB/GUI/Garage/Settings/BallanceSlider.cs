/*
 * A horizontal balance slider for a value in [-1, 1], drawn as a blue fill over a green rail. The
 * width of progressHolder follows the value, and the handle rides its right edge. A drag moves the
 * value relative to where it started, clamps it and redraws, then raises onChanged.
 */
using LanteTra.UI;
using DB.Cars;

using System;

namespace DB.GUI.Garage.Settings
{
	public class BallanceSlider: Rect
	{
		Rect progressHolder;

		Atlas atlas;

		/// <summary>
		/// Allows only one drag at a time; onEnded clears it.
		/// </summary>
		bool fingerLocked;

		/// <summary>
		/// The last value given to SetValue; SetValue itself does not clamp it.
		/// </summary>
		public float configValue {get; private set;}

		public event Action<float> onChanged;

		public BallanceSlider()
		{
			Style("width:1.086sh;height:0.2421sh;center:0px;bottom:0.1947sh;color:#fff3;");

			atlas = Atlas.Get("carSettings");

			Element railHolder = new StretchHorizontal(new ScreenHeight(0.0105f))
				.SetSprite(atlas["dragSlider.rail.green"], new Unit(8.0f))
				.Style("center:0px;width:1.03sh;bottom:0.1026sh;")
				.AppendTo(this);

			progressHolder = new Rect()
				.Style("width:40%;height:100%;")
				.AppendTo(railHolder) as Rect;

			Element railFill = new StretchHorizontal(new ScreenHeight(0.0105f))
				.SetSprite(atlas["dragSlider.rail.blue"], new Unit(8.0f))
				.Style("width:1.03sh;")
				.AppendTo(progressHolder);

			// A child of progressHolder anchored at its right, so it moves with the fill edge.
			Element handler = new TexturedRect()
				.SetSprite(atlas["dragSlider.handler"], SpriteSetMode.textureAndSize)
				.Style("right:-0.1065sh;middle:0.00sh;z-index:20;")
				.SetOuter(this)
				.AppendTo(progressHolder);

			OnFingerDrag(HandlerDrag);
		}

		/// <summary>
		/// Maps -1..1 onto 6.5%..93.5% of the rail: value 0 gives 0.065 + 0.87 * 0.5 = 0.5, so 50%;
		/// 1 gives 93.5%; -1 gives 6.5%.
		/// </summary>
		public void SetValue(float value)
		{
			configValue = value;
			float minusologyOffset = 0.065f;
			float colorWidth = 1.0f - minusologyOffset - minusologyOffset;
			float firstProgressWidth = minusologyOffset + (colorWidth) * (value * 0.5f + 0.5f);

			progressHolder.width = new Percent(firstProgressWidth * 100f);
		}

		//Handlers
		void HandlerDrag(Element sender, Event evnt)
		{
			if(fingerLocked)
				return;

			fingerLocked = true;

			var touchState = evnt.touchState;

			// Captured so each update measures from the drag start instead of adding up deltas.
			float startValue = configValue;
			
			float sh = 1f/LanteTra.UI.GUI.screenHeight;

			touchState.onUpdate += delegate(FingerTouchState t)
			{
				var xOffset = (touchState.position.x - touchState.dragStartPosition.x) * sh;
				// 2.27 value units per screen height: from 0, a drag of 0.44 sh to the right gives
				// about 0.999.
				float offsetValue = startValue + xOffset * 2.27f;
				if(offsetValue > 1f)
					offsetValue = 1f;
				if(offsetValue < -1f)
					offsetValue = -1f;

				SetValue(offsetValue);

				if(onChanged != null)
					onChanged(offsetValue);
			};

			// Unlocks so the next drag can start.
			touchState.onEnded += delegate(FingerTouchState t)
			{
				fingerLocked = false;
			};
		}
	}
}

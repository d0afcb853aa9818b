/*
 * A vertical stepped slider whose value moves from topValue to bottomValue in stepCount steps. The
 * handle's top offset is derived from the current step. A vertical drag is turned into whole
 * steps, and onChange fires only when a drag changes the step.
 */
using LanteTra.UI;

using System;

namespace DB.GUI.Garage.Settings
{
	public class Slider: StretchVertical
	{
		/// <summary>
		/// Steps run from 0 to stepCount inclusive, so there are stepCount + 1 positions.
		/// </summary>
		int stepCount;

		int _currentStep;

		float stepSize;
		float stepOffset;

		TexturedRect handler;

		float topValue;

		bool fingerLocked;

		public event Action<Slider> onChange;

		public Slider(float topValue, float bottomValue, int stepCount, float value): base(new Unit(0.0355f, SUnit.screenHeight))
		{
			Atlas atlas = Atlas.Get("carSettings");

			handler = new TexturedRect()
				.SetSprite(atlas["sliderHandle"], SpriteSetMode.textureAndSize)
				.Style("center:0px;top:20px;")
				.SetOuter(true, null)
				.AppendTo(this) as TexturedRect;

			Element scrollZone = new Rect()
				.Style("width:100%;height:100%;pixel-correction:-0.05,-0.1,-0.05,-0.1#sh;")
				.SetOuter(true, null)
				.AppendTo(this);

			SetSprite(atlas["sliderBack"], new Unit(27f))
				.Style("middle:0px;right:100px;height:0.5131sh;");

			scrollZone.OnFingerDown(FingerDown);

			this.stepCount = stepCount;

			// Splits a 0.39605 sh track into steps: stepCount 10 gives 0.039605 sh per step.
			stepOffset = 0.39605f / stepCount;
			// Signed value per step; negative when bottomValue is below topValue.
			stepSize = (bottomValue - topValue) / stepCount;

			// Rounds to the nearest step: top 0, bottom 1, 10 steps gives stepSize 0.1, so value
			// 0.34 gives 3.4 + 0.5, truncated to 3.
			_currentStep = (int)((value - topValue) / stepSize + 0.5f);
			if(_currentStep < 0)
				_currentStep = 0;
			if(_currentStep > stepCount)
				_currentStep = stepCount;

			// 0.0355 sh is the handle's offset at step 0.
			handler.top = new Unit(0.0355f + stepOffset * _currentStep, SUnit.screenHeight);

			this.topValue = topValue;
		}


		/// <summary>
		/// The getter turns the step back into a value. The setter rounds like the constructor but
		/// does not clamp and does not raise onChange.
		/// </summary>
		public float currentValue
		{
			get
			{
				return topValue + stepSize * _currentStep;

			}

			set
			{
				_currentStep = (int)((value - topValue) / stepSize + 0.5f);
				handler.top = new Unit(0.0355f + stepOffset * _currentStep, SUnit.screenHeight);

			}
		}


		/// <summary>
		/// Setting it moves the handle and raises onChange; only a drag sets it.
		/// </summary>
		int currentStep
		{
			get{ return _currentStep;}

			set
			{
				_currentStep = value;

				handler.top = new Unit(0.0355f + stepOffset * value, SUnit.screenHeight);

				if(onChange != null)
					onChange(this);
			}
		}

		void FingerDown(Element sender, Event evnt)
		{
			if(fingerLocked)
				return;

			fingerLocked = true;

			var touchState = evnt.addParams as FingerTouchState;

			int startSteps = _currentStep;


			touchState.onUpdate += delegate(FingerTouchState f)
			{
				float screenOffset = (f.position - f.startPosition).y / LanteTra.UI.GUI.screenHeight;

				// The int cast truncates, so the step changes only after a full stepOffset of
				// movement: 0.09 sh with 0.0396 sh steps moves 2 steps.
				int step = startSteps + (int)(screenOffset / stepOffset);

				if(step < 0)
					step = 0;
				if(step > stepCount)
					step = stepCount;

				// Avoids raising onChange for movement that stays within the same step.
				if(step != _currentStep)
				{
					currentStep = step;
				}
			};

			touchState.onEnded += delegate(LanteTra.UI.FingerTouchState f) 
			{
				fingerLocked = false;
			};
		}
	}
}

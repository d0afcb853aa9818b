/*
 * A horizontal slider base class with an integer value from 0 to maxValue. A finger-down on the
 * slider records the track's extent, then each finger update maps the touch x onto that extent to
 * set currentValue. Changing the value or maximum only sets a flag, and Update moves the handle on
 * the next frame. Subclasses must assign background in CreateBackground before calling the base
 * version.
 */
using LanteTra.UI;

namespace DB.Environments.PhotoStudio
{
	public abstract class Slider : Rect
	{
		/// <summary>
		/// Raised on every currentValue assignment, including drag updates that give the same
		/// value.
		/// </summary>
		public event System.Action<int> onChanged;
		protected readonly Atlas atlas;
		protected StretchHorizontal border;
		protected StretchHorizontal background;

		private Element sliderHilder;

		/// <summary>
		/// Set when the value or maximum changes, and cleared after Update repositions the handle.
		/// </summary>
		bool needUpdateSlider;

		private int _maxValue;

		public int currentValue
		{
			set
			{
				this._currentValue = value;
				needUpdateSlider = true;

				if(onChanged!=null)
					onChanged(value);
			}

			get
			{
				return this._currentValue;
			}
		}

		public int maxValue
		{
			set
			{
				this._maxValue = value;
				needUpdateSlider = true;
			}

			get
			{
				return this._maxValue;
			}
		}


		private int _currentValue;
		/// <summary>
		/// Order matters: CreateBackground must create background before CreateSlider attaches the
		/// handle holder to it.
		/// </summary>
		public Slider()
		{
			this.Style("height:0.0894sh;width:0.6197sh;")
				.SetName("Slider");

			atlas = Atlas.Get("photoStudio");
			CreateBackground();
			CreateSlider();
			OnFingerDown(FingerTap);
			needUpdateSlider = true;
		}

		void FingerTap(Element sender, Event evnt)
		{
			FingerTouchState fingerState = evnt.touchState;

			float screenHeight = LanteTra.UI.GUI.screenHeight;
			// Border width on each side in pixels, 0.0026 of screen height. It is excluded from
			// the usable track at both ends.
			float borderSize = 0.0026f*screenHeight;
			
			float length = v2Size.x - borderSize*2;
			// Extent is captured once at finger-down and reused for the whole drag.
			float begin = v2Position.x + borderSize;

			fingerState.onUpdate+=(ts)=>{
				// For example, begin 100, length 400 and touch x 300 give factor 0.5. With max 255
				// that is (int)(127.5+0.5) = 128.
				float factor = (ts.position.x-begin)/length;

				if(factor<0)
					factor = 0;
				else if(factor>1)
					factor = 1;

				// Adding 0.5 before truncating rounds to the nearest integer for these
				// non-negative values.
				currentValue = (int)((float)_maxValue*factor+0.5f);
			};
		}

		/// <summary>
		/// Assumes the subclass has already created background.
		/// </summary>
		protected virtual void CreateBackground()
		{
			this.background.SetName("Background");

			border = new StretchHorizontal(new ScreenHeight(0.0105f))
				.SetSprite(atlas["tools.slider.border"], new Unit(8))
				.Style("width:100%;height:100%;z-index:10;")
				.AppendTo(background) as StretchHorizontal;
		}

		protected virtual void CreateSlider()
		{
			this.sliderHilder = new Rect()
				.Style("middle:0px;z-index:13;")
				.AppendTo(background)
				.SetOuter(true)
				.SetName("CapHolder");

			Element cap = new TexturedRect()
				.SetSprite(atlas["tools.slider.handle.back"])
				.Style("center:0px;middle:0px;")
				.SetOuter(LanteTra.UI.GUI.active.rootNode)
				.AppendTo(sliderHilder);
		}

		protected virtual void UpdateHandler()
		{
			needUpdateSlider = false;

			float screenHeight = LanteTra.UI.GUI.screenHeight;
			float borderSize = 0.0026f*screenHeight;
			float length = v2Size.x - borderSize*2;
			// With _maxValue at 0 this division gives no usable position, so a nonzero maximum is
			// expected.
			float factor = (float)_currentValue/(float)_maxValue;

			// The holder's left edge is placed in pixels from the track start, inside the left
			// border.
			sliderHilder.left = new Unit(borderSize + length*factor);
		}

		public override void Update()
		{
			base.Update();

			if(needUpdateSlider)
				UpdateHandler();
		}
	}
}

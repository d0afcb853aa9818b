/*
 * Builds the middle part of the top bar: a body sprite attached to the TopBar, a label with the
 * selected car's name, and the fuel and car-score segments hung off it. The label follows
 * Car.onCarSelected. Tapping the middle of the segment opens the on-screen keyboard to rename the
 * selected car, capped at 17 characters and saved to game progress. Online/offline switches and
 * fuel notifications from the TopBar go straight through to the FuelSegment.
 */
using DB.Cars;
using DB.Online;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Event = LanteTra.UI.Event;

namespace DB.GUI.TopBar
{
	public class CenterSegment : TexturedRect
	{
		public readonly FuelSegment fuelSegment;
		public readonly TopBar topBar;

		public readonly CarScoreSegments carScoreSegment;
		private Label carNameLabel;

		public CenterSegment(TopBar owner) : base(owner.bakeMaterial)
		{
			topBar = owner;

			// BaseInit must run before the child segments are built, because FuelSegment reads
			// topBar from this element and attaches itself to it.
			BaseInit();
			CreateCarnameLabel();
			
			BindEvents();

			fuelSegment = new FuelSegment(this);
			carScoreSegment = new CarScoreSegments(this);

			// An already selected car is shown at once; otherwise the label keeps the localized
			// "no car" text.
			if (DB.Cars.Car.selected != null)
				CarChanged(DB.Cars.Car.selected);
		}

		private void CreateCarnameLabel()
		{
			carNameLabel = new Label(new ScreenHeight(0.036f), Font.TextAlign.center, Font.TextVAlign.top)
				.MakeDynamic()
				.SetLineHeight(1f)
				.SDF_SetThreshold(0.13f, 0.5f)
				.SetText(Localization.GetString("topBar.car.haveNo"))
				.Style("width:100%;height:0.0315sh;top:0.018sh;center:0.0px;z-index:5;")
				.AppendTo(this)
				.SetName("carName")
			as Label;
		}

		private void BaseInit()
		{
			SetSprite(topBar.sharedAtlas["topbar.middle.body"])
			.Style("z-index:10;center:0px;width:0.3092sh;top:0sh;")
			.AppendTo(topBar)
			.SetName("middleSegment");

		}
		#region EVENTS
		private void BindEvents()
		{
			Car.onCarSelected += CarChanged;

			// This invisible hit area covers the middle 80% of the segment and sits above the
			// label (z-index 20), so taps there start renaming.
			new Rect()
				.Style("width:80%;height:100%;center:0px;z-index:20;")
				.AppendTo(this)
				.onTap += RenameTap;

		}
		private void UnbindEvents()
		{
			Car.onCarSelected -= CarChanged;

		}

		private void RenameTap(Element pSender, Event pEvent)
		{
			if (Car.selected != null)
			{
				var keyBoard = TouchScreenKeyboard.Open(Car.selected.name);

				UpdatableObject updater = null;
				// The updater is declared before the lambda so the lambda can disable itself. It
				// polls the keyboard on each update until the edit is cancelled, finished, or this
				// segment is removed.
				updater = new UpdatableObject((dT) =>
				{
					if (keyBoard.wasCanceled || this.removed)
					{
						updater.Disable();
						return;
					}
					string s = keyBoard.text;
					// Longer input is cut to 17 characters and written back to the keyboard, so
					// the user sees the limit while typing.
					if (s.Length > 17)
					{
						s = s.Substring(0, 17);
						keyBoard.text = s;
					}

					if (keyBoard.done)
					{
						Car.selected.name = s;
						carNameLabel.SetText(Car.selected.name);
						DB.Progress.GameProgress.Save();
						updater.Disable();
					}

				});
				updater.Enable();

			}
		}
		#endregion

		internal void SwitchToOnline()
		{
			fuelSegment.SwitchToOnline();
		}

		internal void SwitchToOffline()
		{
			fuelSegment.SwitchToOffline();
		}

		void CarChanged(Car car)
		{
			if (this.removed)
				return;

			carNameLabel.SetText(car.name);
		}

		#region FUEL

		internal void FuelChanged()
		{
			fuelSegment.FuelCountChanged();
		}

		internal void FuelStateUpdated()
		{
			fuelSegment.FuelStateUpdated();
		}
		#endregion

		public override void Remove()
		{
			// Unsubscribing from the static car-selection event stops a removed segment from
			// receiving it.
			UnbindEvents();
			base.Remove();
		}
	}
}

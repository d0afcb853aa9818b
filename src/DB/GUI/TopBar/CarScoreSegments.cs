/*
 * Top-bar segment that shows the selected car's class badge and its rating number. The constructor
 * builds the sprites, subscribes to car-selection and upgrade-installed events, and shows the
 * current car if one is selected. Remove unsubscribes both handlers, so it must be called before
 * the segment is discarded, or the static events keep calling it.
 */
using DB.Cars;
using DB.Events;
using LanteTra.UI;
using LanteTra.UI.Animations;
using Font = LanteTra.UI.Font;

namespace DB.GUI.TopBar {
	public class CarScoreSegments: TexturedRect {
		/// <summary>
		/// The segment is appended to topBar and then to this holder.
		/// </summary>
		readonly CenterSegment holder;
		public readonly TopBar topBar;
		TexturedRect carRatingHolder;
		Label carRating;

		public CarScoreSegments(CenterSegment holder) {
			this.holder = holder;
			topBar = holder.topBar;
			BaseInit();
			CreateScoreHolder();
			BindEvents();
			if (Car.selected != null) {
				SelectCar(Car.selected);
			}
		}

		void CreateScoreHolder() {
			carRatingHolder = (TexturedRect)new TexturedRect()
				.SetSprite(
					topBar.sharedAtlas["car.class.a"],
					SpriteSetMode.textureAndSize
				)
				.Style("z-index:3;left:0.031sh;top:0.022sh;")
				.AppendTo(this)
				.SetName("pointsHolder");
			carRating = (Label)new Label(
					0.027f.sh(),
					Font.TextAlign.center,
					Font.TextVAlign.top
				)
				.MakeDynamic()
				.SetLineHeight(1f)
				.SDF_SetThreshold(0.13f, 0.5f)
				.Style("width:0.0618sh;height:0.0315sh;top:0.019sh;left:0.061sh;z-index:5;")
				.AppendTo(this)
				.SetName("pointsNumber");
		}

		void BaseInit() {
			SetSprite(
				topBar.sharedAtlas["topbar.middle.left"],
				SpriteSetMode.textureAndSize
			).Style("z-index:0;right:100%;")
			.AppendTo(topBar)
			.SetName("carScoreSegment")
			.SetOuter(true)
			.AppendTo(holder);
		}

		void BindEvents() {
			Car.onCarSelected += SelectCar;
			Manager.onCarUpgradeInstalled += CarUpgradeInstalled;
		}

		void UnbindEvents() {
			Car.onCarSelected -= SelectCar;
			Manager.onCarUpgradeInstalled -= CarUpgradeInstalled;
		}

		void SelectCar(Car car) {
			// A class with no matching case keeps the previous badge.
			switch(car.prefab.carClass) {
				case CarClass.A:
					carRatingHolder.SetSprite(topBar.sharedAtlas["car.class.a"], SpriteSetMode.textureAndSize);
				break;
				case CarClass.B:
					carRatingHolder.SetSprite(topBar.sharedAtlas["car.class.b"], SpriteSetMode.textureAndSize);
				break;
				case CarClass.C:
					carRatingHolder.SetSprite(topBar.sharedAtlas["car.class.c"], SpriteSetMode.textureAndSize);
				break;
				case CarClass.D:
					carRatingHolder.SetSprite(topBar.sharedAtlas["car.class.d"], SpriteSetMode.textureAndSize);
				break;
			}
			// The rating comes from GetCarScores(0), the same argument the upgrade handler uses.
			CarScores score = car.GetCarScores(0);
			carRating.SetText(score.rating.ToString(), false);
		}
		/// <summary>
		/// Upgrades to any car other than the selected one leave the rating untouched.
		/// </summary>
		void CarUpgradeInstalled(Cars_UpgradeInstalled evnt) {
			if (evnt.car == Car.selected) {
				CarScores score = evnt.car.GetCarScores(0);
				carRating.SetText(score.rating.ToString(), false);
			}
		}
		public override void Remove() {
			UnbindEvents();
			base.Remove();
		}
	}
}

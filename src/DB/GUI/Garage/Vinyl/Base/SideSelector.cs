/*
 * Shows a swipeable carousel of car sides across the top of the screen and reports the chosen side
 * through onSideChanged. Five label holders form the carousel. Slot 2 is the centered current
 * side, slots 1 and 3 are dimmed, scaled-down neighbours, and slots 0 and 4 are hidden spares that
 * are revealed when a scroll starts. A horizontal drag starts a scroll routine, and Update
 * animates it frame by frame. When the routine finishes, currentIndex moves by one, the labels
 * return to their resting layout and the new side is announced.
 */
namespace DB.GUI.Garage.Vinyl.Base
{
	using DB.Cars.Aero;
	using LanteTra.Tools.Unity;
	using LanteTra.UI;
	using System;
	using UnityEngine;
	using Animations = LanteTra.UI.Animations;
	using Unit = LanteTra.UI.Unit;
	using SUnit = LanteTra.UI.SUnit;
	using Font = LanteTra.UI.Font;
	using Rect = LanteTra.UI.Rect;
	using Event = LanteTra.UI.Event;
	using GUI = LanteTra.UI.GUI;

	public class SideSelector : TexturedRect
	{
		public event Action<Side> onSideChanged;

		/// <summary>
		/// State of the scroll animation that Update drives; idle means nothing moves.
		/// </summary>
		enum Routine{
			idle,
			scrollNext,
			scrollPrev
		}

		Routine routine;
		float routineProgress;
		const float scrollAnimationSpeed = 2.0f;
		/// <summary>
		/// Offsets are in screen heights and colors are grey levels, so side labels rest at 0.5
		/// grey and the current one at white.
		/// </summary>
		const float sideLabelOffset = 0.3f;
		const float sideLabelScale = 0.7f;
		const float sideLabelDownScale = 0.3f;
		const float sideColor = 0.5f;
		const float sideColorOffset = 0.5f;
		static AnimationCurve curveSin;
		static AnimationCurve curveCos;


		Element[] variantHolder;
		Label[] variantLable;
		TexturedRect[] arrows;

		string[] sideNames;
		/// <summary>
		/// Parallel to sideNames: one index gives both a side's label and its value, and
		/// currentIndex points into both arrays.
		/// </summary>
		Side[] side;

		int currentIndex;

		/// <summary>
		/// Both curves are shared by all instances and are read only through Evaluate at the
		/// routine progress.
		/// </summary>
		static SideSelector()
		{
			curveSin = Common.CurveDeserealize("0:0:2:2;1:1:0:0");
			curveCos = Common.CurveDeserealize("0:1:0:0;1:0:-2.0:-2.0");
		}

		public SideSelector()
		{
			Style("width:100%;height:0.2276sh;color:#000a;center:0px;top:0px;");

			variantHolder = new Element[5];
			variantLable = new Label[5];

			sideNames = new string[]{
				LanteTra.Localization.GetString("vinyl.side.right"),
				LanteTra.Localization.GetString("vinyl.side.front"),
				LanteTra.Localization.GetString("vinyl.side.left"),
				LanteTra.Localization.GetString("vinyl.side.back"),
				LanteTra.Localization.GetString("vinyl.side.top")
			};

			side = new Side[]{
				Side.right,
				Side.front,
				Side.left,
				Side.back,
				Side.top
			};


			for (int i = 0; i < 5; i++)
			{
				variantHolder[i] = new Rect().Style("width:0px;height:0px;top:0.15sh;").AppendTo(this);
				variantLable[i] = new Label(new Unit(0.07f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top).Style("center:0px;middle:-0.0451sh;").SetOuter(parentNode).AppendTo(variantHolder[i]) as Label;
			}

			// Initial resting layout; RebuildLables sets these positions again, along with scale
			// and color.
			variantHolder[0].Hide().center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			variantHolder[1].center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			variantHolder[2].center = new Unit(0, SUnit.screenHeight);
			variantHolder[3].center = new Unit(sideLabelOffset, SUnit.screenHeight);
			variantHolder[4].Hide().center = new Unit(sideLabelOffset, SUnit.screenHeight);


			OnFingerDown(FingerDown);
			routine = Routine.idle;

			Atlas atlas = Atlas.Get("vinyls");

			arrows = new TexturedRect[2];
			arrows[0] = new TexturedRect().SetSprite(atlas["type.switch.arrow"]).Style("top:0.125sh;center:-0.17sh;").AppendTo(this) as TexturedRect;
			arrows[1] = new TexturedRect().SetSprite(atlas["type.switch.arrow"].FlopU()).Style("top:0.125sh;center:0.17sh;").AppendTo(this) as TexturedRect;


			RebuildLables();
		}

		public void ChangePartition(PaintPartition partition)
		{
			// The partition value is cast straight to an index into sideNames and side, so both
			// orders have to match it.
			currentIndex = (int)partition;
			RebuildLables();
		}

		/// <summary>
		/// Resets all five holders to the resting layout and relabels them around currentIndex:
		/// slot i shows sideNames[(currentIndex - 2 + i + count) % count]. With currentIndex 0 and
		/// five names, slots 0 to 4 show back, top, right, front and left. Adding count keeps the
		/// index non-negative.
		/// </summary>
		private void RebuildLables()
		{
			variantHolder[0].Hide().center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			variantHolder[0].firstChild.color = new Color(sideColor, sideColor, sideColor);
			variantHolder[1].center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			variantHolder[1].scale = new Vector2(sideLabelScale, sideLabelScale);
			variantHolder[1].firstChild.color = new Color(sideColor, sideColor, sideColor);

			variantHolder[2].center = new Unit(0, SUnit.screenHeight);
			variantHolder[2].scale = new Vector2(1, 1);
			variantHolder[2].firstChild.color = new Color(1, 1, 1);

			variantHolder[3].center = new Unit(sideLabelOffset, SUnit.screenHeight);
			variantHolder[3].scale = new Vector2(sideLabelScale, sideLabelScale);
			variantHolder[3].firstChild.color = new Color(sideColor, sideColor, sideColor);
			variantHolder[4].Hide().center = new Unit(sideLabelOffset, SUnit.screenHeight);
			variantHolder[4].firstChild.color = new Color(sideColor, sideColor, sideColor);

			int count = sideNames.Length;

			for (int i = 0; i < 5; i++)
				variantLable[i].SetText(sideNames[(currentIndex - 2 + i + count) % count], false);
		}



		private void HideArrows(){
			// While a scroll runs, each arrow slides 0.04 further out and fades away; ShowArrows
			// moves them back and restores full opacity.
			arrows[0].Animate(0.10f, new Animations.Center(-0.17f - 0.04f), new Animations.Opacity(0.0f));
			arrows[1].Animate(0.10f, new Animations.Center(0.17f + 0.04f), new Animations.Opacity(0.0f));
		}

		private void ShowArrows(){
			arrows[0].Animate(0.10f, new Animations.Center(-0.17f), new Animations.Opacity(1.0f));
			arrows[1].Animate(0.10f, new Animations.Center(0.17f), new Animations.Opacity(1.0f));
		}

		private void TurnNext()
		{
			routine = Routine.scrollNext;
			routineProgress = 0.0f;
			// The hidden right spare is shown so that it can grow in from the right.
			variantHolder[4].Show();
			HideArrows();
		}

		private void TurnPrev()
		{
			routine = Routine.scrollPrev;
			routineProgress = 0.0f;
			// Mirror of TurnNext: the left spare is shown instead.
			variantHolder[0].Show();
			HideArrows();
		}

		private void FingerDown(Element sender, Event evnt)
		{
			// Each touch adds its own onUpdate handler, and releaseFinger lets that handler
			// trigger at most one turn per touch.
			FingerTouchState fingerState = evnt.addParams as FingerTouchState;
			bool releaseFinger = false;

			fingerState.onUpdate += delegate(FingerTouchState finger){
				
				if (releaseFinger) {
					return;
				}

				// Drag distance is measured in screen heights. Moving left more than 0.1 (108 px
				// on a 1080 px screen) turns to the next side; moving right by the same amount
				// turns to the previous one.
				float delta = (finger.position.x - finger.startPosition.x) / GUI.screenHeight;

				if(delta < -0.1f)
				{
					TurnNext();
					releaseFinger = true;
				}

				if(delta > 0.1f)
				{
					TurnPrev();
					releaseFinger = true;
				}
			};
		}


		public override void Update()
		{
			base.Update();

			switch (routine){
				case Routine.idle:
					break;

				case Routine.scrollNext:
					// Progress grows at twice the frame time, so a scroll lasts about half a
					// second. Slot 1 shrinks by progress, and slot 2 dims and slides left by
					// progreSin. Slot 3 brightens and slides in with the curves, and spare slot 4
					// grows by progress on the right.
					routineProgress += Time.deltaTime * scrollAnimationSpeed;

					if (routineProgress < 1.0f){
						float progreSin = curveSin.Evaluate(routineProgress);
						float progreCos = curveCos.Evaluate(routineProgress);

						float scale = sideLabelScale * (1.0f - routineProgress);
						float color = 1.0f - sideColorOffset * progreCos;
						variantHolder[1].scale = new Vector2(scale, scale);
						variantHolder[1].center = new Unit((-sideLabelOffset) * progreCos, SUnit.screenHeight);

						scale = sideLabelScale + sideLabelDownScale * progreCos;
						color = 1.0f - sideColorOffset * progreSin;
						variantHolder[2].scale = new Vector2(scale, scale);
						variantHolder[2].center = new Unit((-sideLabelOffset) * progreSin, SUnit.screenHeight);
						variantHolder[2].firstChild.color = new Color(color, color, color);

						scale = sideLabelScale + sideLabelDownScale * progreSin;
						color = sideColor + sideColorOffset * progreSin;
						variantHolder[3].scale = new Vector2(scale, scale);
						variantHolder[3].center = new Unit((sideLabelOffset) * progreCos, SUnit.screenHeight);
						variantHolder[3].firstChild.color = new Color(color, color, color);

						scale = sideLabelScale * routineProgress;
						variantHolder[4].scale = new Vector2(scale, scale);
						variantHolder[4].center = new Unit((sideLabelOffset) * progreSin, SUnit.screenHeight);
					}else{
						// At the end, the index steps forward with wraparound (4 becomes 0), and
						// the relabel is queued to run before the next update. Listeners then get
						// the new side, and the arrows return.
						routine = Routine.idle;
						currentIndex = (currentIndex + 1) % sideNames.Length;
						LanteTra.Application.ExecuteBeforeUpdate(RebuildLables);
						if(onSideChanged != null){
							onSideChanged(side[currentIndex]);
						}
						ShowArrows();
					}
					break;

				case Routine.scrollPrev:
					// Mirror of scrollNext: spare slot 0 grows in on the left, slots 1 and 2 shift
					// right, and slot 3 shrinks away.
					routineProgress += Time.deltaTime * scrollAnimationSpeed;

					if (routineProgress < 1.0f){
						float progreSin = curveSin.Evaluate(routineProgress);
						float progreCos = curveCos.Evaluate(routineProgress);

						float scale = sideLabelScale * routineProgress;
						variantHolder[0].scale = new Vector2(scale, scale);
						variantHolder[0].center = new Unit((-sideLabelOffset) * progreSin, SUnit.screenHeight);

						scale = sideLabelScale + sideLabelDownScale * progreSin;
						float color = sideColor + sideColorOffset * progreSin;
						variantHolder[1].scale = new Vector2(scale, scale);
						variantHolder[1].center = new Unit((-sideLabelOffset) * progreCos, SUnit.screenHeight);
						variantHolder[1].firstChild.color = new Color(color, color, color);

						scale = sideLabelScale + sideLabelDownScale * progreCos;
						color = sideColor + sideColorOffset * progreCos;
						variantHolder[2].scale = new Vector2(scale, scale);
						variantHolder[2].center = new Unit((sideLabelOffset) * progreSin, SUnit.screenHeight);
						variantHolder[2].firstChild.color = new Color(color, color, color);

						scale = sideLabelScale * (1.0f - routineProgress);
						variantHolder[3].scale = new Vector2(scale, scale);
						variantHolder[3].center = new Unit((sideLabelOffset) * progreCos, SUnit.screenHeight);
					}else{
						routine = Routine.idle;
						// Adding Length before the modulo keeps the index non-negative: from 0 it
						// wraps to 4.
						currentIndex = (currentIndex - 1 + sideNames.Length) % sideNames.Length;
						LanteTra.Application.ExecuteBeforeUpdate(RebuildLables);
						if(onSideChanged != null){
							onSideChanged(side[currentIndex]);
						}
						ShowArrows();
					}
					break;
			}

		}

		public override void Remove()
		{
			base.Remove();

			// Clearing subscribers keeps a removed selector from calling back into its owner.
			onSideChanged = null;
		}
	}
}

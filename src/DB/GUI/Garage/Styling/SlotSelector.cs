/*
 * Swipe carousel that picks which styling slot of the selected car is being edited. Only slots
 * with more than one variant are listed. Five label holders show the current name in the middle
 * and its neighbours at the sides, with two hidden holders behind the sides that appear during a
 * scroll. A swipe starts a scroll routine that Update animates over half a second. At the end of
 * the scroll, currentIndex wraps to the next or previous entry and the labels are rebuilt into
 * their resting layout. onSlotChanged then reports the car's slot index, not the list position.
 */
using System;

using LanteTra.Tools.Unity;
using LanteTra.UI;
using LanteTra.UI.Animations;

using UnityEngine;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Event = LanteTra.UI.Event;
using Color = UnityEngine.Color;

namespace DB.GUI.Garage.Styling
{
	using Cars = DB.Cars;
	public class SlotSelector : TexturedRect
	{
		/// <summary>
		/// Shared by all instances and built once in the static constructor. Update samples both
		/// curves at routine progress 0..1 to ease positions, scales and gray levels.
		/// </summary>
		static AnimationCurve curveSin;
		static AnimationCurve curveCos;
		/// <summary>
		/// Progress units per second, so a scroll lasts 1 / 2 = 0.5 s.
		/// </summary>
		const float scrollAnimationSpeed = 2;
		/// <summary>
		/// Sizes are in screen heights. Side holders sit 0.45 sh from the center at scale 0.7, and
		/// the middle grows by a further 0.3 to full scale 1.
		/// </summary>
		const float sideLabelOffset 	 = 0.45f;
		const float sideLabelScale       = 0.7f;
		const float sideLabelDownScale	 = 0.3f;
		/// <summary>
		/// Resting side labels are gray 0.5. During a scroll, gray is computed as sideColorOffset
		/// plus sideColor times a curve value.
		/// </summary>
		const float sideColor		     = 0.5f;
		const float sideColorOffset      = 0.5f;

		private enum Routine
		{
			idle,
			scrollNext,
			scrollPrev,
		}
		Routine routine;
		float routineProgress;

		Element[] typesHolder;
		Label[] typesLable;
		TexturedRect[] arrows;

		string[] paintNames;
		/// <summary>
		/// Maps list position to the car's styling slot index. Only the first paintNames.Length
		/// entries are filled.
		/// </summary>
		int[] slotIndexes;
		int currentIndex;

		static SlotSelector()
		{
			curveSin = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:2:2;1:1:0:0");
			curveCos = LanteTra.Tools.Unity.Common.CurveDeserealize("0:1:0:0;1:0:-2.0:-2.0");
		}
		public SlotSelector()
		{
			Style("width:100%;" +
				  "height:0.2276sh;" +
				  "color:#000a;" +
				  "center:0px;" +
				  "top:0px;").AppendToRoot();

			int workingTypeCount = 0;
			var car = Cars.Car.selected;

			slotIndexes = new int[10];
			for (int i = 0; i < (int)Cars.StylingSlots.max; i++)
			{
				Cars.StylingVariantDescription[] slot = car.prefab.stylingVariant[i];
				if (slot == null)
					continue;

				// For example, if slots 0, 3 and 5 are the only ones with several variants,
				// slotIndexes starts 0, 3, 5 and the count is 3.
				if (slot.Length > 1)
				{
					slotIndexes[workingTypeCount] = i;
					workingTypeCount++;
				}
			}
			// If no slot qualifies the count is zero and RebuildLables leaves the labels unset.
			paintNames = new string[workingTypeCount];
			for (int i = 0; i < workingTypeCount; i++)
				paintNames[i] = LanteTra.Localization.GetString(Cars.StylingVariantDescription.GetSlotName(slotIndexes[i]));

			typesHolder = new Element[5];
			typesLable = new Label[5];
			// Each holder is a zero-size anchor, so its center, scale and child label color can be
			// animated as one unit.
			for (int i = 0; i < 5; i++)
			{
				typesHolder[i] = new Rect()
					.Style("width:0px;" +
						   "height:0px;" +
						   "top:0.15sh;")
					.AppendTo(this);
				typesLable[i] = new Label(new Unit(0.07f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top) 
					.Style("center:0px;" +
						   "middle:-0.0451sh;" +
						   "width:0.52sh;")
					.SetOuter(parentNode)
					.AppendTo(typesHolder[i]) as Label;
			}

			// Holders 0 and 4 start hidden at the side positions and are shown only while a scroll
			// brings one of them in.
			typesHolder[0].Hide().center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			typesHolder[1]		  .center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			typesHolder[2]		  .center = new Unit(0,	 			   SUnit.screenHeight);
			typesHolder[3]		  .center = new Unit(sideLabelOffset,  SUnit.screenHeight);
			typesHolder[4].Hide().center = new Unit(sideLabelOffset,  SUnit.screenHeight);

			OnFingerDown(FingerDown);
			routine = Routine.idle;

            var styleAtlas = Atlas.Get("styling");
			arrows = new TexturedRect[2];
            arrows[0] = new TexturedRect()
                .SetSprite(styleAtlas["type.switch.arrow"])
                .Style("top:0.125sh;" +
                       "center:-0.25sh;")
                .AppendTo(this) as TexturedRect;
            // The same arrow sprite, mirrored horizontally for the right side.
            arrows[1] = new TexturedRect()
                .SetSprite(styleAtlas["type.switch.arrow"].FlopU())
                .Style("top:0.125sh;" +
                       "center:0.25sh;")
                .AppendTo(this) as TexturedRect;

			RebuildLables();
		}

		public event Action<int> onSlotChanged;

		/// <summary>
		/// Uses the partition's numeric value directly as the list position and relabels without
		/// animation and without raising onSlotChanged.
		/// </summary>
		public void ChangePartition(PaintPartition partition)
		{
			currentIndex = (int)partition;
			RebuildLables();
		}

		/// <summary>
		/// Snaps every holder back to its resting position, scale and gray, then fills the five
		/// labels with names centered on currentIndex, wrapping at both ends. For example, with
		/// three names and currentIndex 0, holders 0 to 4 get names 1, 2, 0, 1, 2.
		/// </summary>
		void RebuildLables()
		{
			typesHolder[0].Hide().center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			typesHolder[0].firstChild.color = new Color(sideColor, sideColor, sideColor);
			typesHolder[1]		  .center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			typesHolder[1]		  .scale = new Vector2(sideLabelScale, sideLabelScale);
			typesHolder[1].firstChild.color = new Color(sideColor, sideColor, sideColor);
			typesHolder[2]		  .center = new Unit(0,	 			   SUnit.screenHeight);
			typesHolder[2]		  .scale = new Vector2(1, 1);
			typesHolder[2].firstChild.color = new Color(1, 1, 1);
			typesHolder[3]		  .center = new Unit(sideLabelOffset,  SUnit.screenHeight);
			typesHolder[3]		  .scale = new Vector2(sideLabelScale, sideLabelScale);
			typesHolder[3].firstChild.color = new Color(sideColor, sideColor, sideColor);
			typesHolder[4].Hide().center = new Unit(sideLabelOffset,  SUnit.screenHeight);
			typesHolder[4].firstChild.color = new Color(sideColor, sideColor, sideColor);

			int typeCount = paintNames.Length;
			if (typeCount == 0)
				return;
			for (int i = 0; i < 5; i++)
				typesLable[i].SetText(paintNames[(currentIndex - 2 + i + typeCount) % typeCount], false);
		}

		void HideArrows()
		{
			arrows[0].Animate(0.1f, new Center(-0.29f), new Opacity(0.0f));
			arrows[1].Animate(0.1f, new Center( 0.29f), new Opacity(0.0f));
		}

		void ShowArrows()
		{
			arrows[0].Animate(0.1f, new Center(-0.25f), new Opacity(1.0f));
			arrows[1].Animate(0.1f, new Center( 0.25f), new Opacity(1.0f));
		}

		void TurnNext()
		{
			routine = Routine.scrollNext;
			routineProgress = 0;

			typesHolder[4].Show();

			HideArrows();
		}

		void TurnPrev()
		{
			routine = Routine.scrollPrev;
			routineProgress = 0;

			typesHolder[0].Show();

			HideArrows();
		}

		/// <summary>
		/// Ignores touches when nothing is listed. The drag is measured in screen heights from
		/// where the touch started: past 0.1 to the left scrolls next, and past 0.1 to the right
		/// scrolls previous. releaseFinger limits each touch to one scroll. For example, at 1080 px
		/// a 120 px drag to the left gives about -0.111 and scrolls next.
		/// </summary>
		void FingerDown(Element sender, Event evnt)
		{
			if (paintNames.Length == 0)
				return;
			var touchEvent = evnt.addParams as FingerTouchState;
			bool releaseFinger = false;
			touchEvent.onUpdate += (f) =>
			{
				if (releaseFinger)
					return;
				float deltaPos = (f.position.x - f.startPosition.x) / LanteTra.UI.GUI.screenHeight;
				if (deltaPos < -0.1f)
				{
					TurnNext();
					releaseFinger = true;
				}
				if (deltaPos > 0.1f)
				{
					TurnPrev();
					releaseFinger = true;
				}
			};
		}

		public override void Update()
		{
			base.Update();
			switch(routine)
			{
				case Routine.idle:
				break;
				case Routine.scrollNext:
				{
					// At 60 fps each frame adds about 0.033, so the animation ends after about 30
					// frames.
					routineProgress += Time.deltaTime * scrollAnimationSpeed;
					if (routineProgress < 1)
					{
						float pSin = curveSin.Evaluate(routineProgress);
						float pCos = curveCos.Evaluate(routineProgress);

						// Side holder 1 shrinks linearly from 0.7 to 0 and entering holder 4 grows
						// from 0 to 0.7. Holders 2 and 3 trade roles through curve-driven
						// position, scale and gray.
						float edgeScale = (1 - routineProgress) * sideLabelScale;
						float edgeGray = 1 - pCos * sideColor;

						typesHolder[1].scale = new Vector2(edgeScale, edgeScale);
						typesHolder[1].center = new Unit(-(sideLabelOffset * pCos), SUnit.screenHeight);

						edgeScale = sideLabelScale + sideLabelDownScale * pCos;
						edgeGray = 1 - pSin * sideColor;

						typesHolder[2].scale = new Vector2(edgeScale, edgeScale);
						typesHolder[2].center = new Unit(-(sideLabelOffset * pSin), SUnit.screenHeight);
						typesHolder[2].firstChild.color = new Color(edgeGray, edgeGray, edgeGray);

						edgeScale = sideLabelScale + sideLabelDownScale * pSin;
						edgeGray = sideColorOffset + sideColor * pSin;

						typesHolder[3].scale = new Vector2(edgeScale, edgeScale);
						typesHolder[3].center = new Unit((sideLabelOffset * pCos), SUnit.screenHeight);
						typesHolder[3].firstChild.color = new Color(edgeGray, edgeGray, edgeGray);

						edgeScale = sideLabelScale * routineProgress;
						typesHolder[4].scale = new Vector2(edgeScale, edgeScale);
						typesHolder[4].center = new Unit((sideLabelOffset * pSin), SUnit.screenHeight );
					}
					else
					{
						// The final frame's in-between values are never written. RebuildLables,
						// queued through ExecuteBeforeUpdate, snaps every holder to rest and
						// shifts the names by one.
						routine = Routine.idle;
						// Wraps forward: with three names, position 2 goes to 0.
						currentIndex = (currentIndex + 1) % paintNames.Length;
						LanteTra.Application.ExecuteBeforeUpdate(RebuildLables);
						// Sends the car's slot index for the new position. For example, with
						// slotIndexes 0, 3, 5, position 2 sends 5.
						onSlotChanged?.Invoke(slotIndexes[currentIndex]);
						ShowArrows();
					}
				}
				break;
				case Routine.scrollPrev:
				{
					routineProgress += Time.deltaTime * scrollAnimationSpeed;
					if (routineProgress < 1)
					{
						float pSin = curveSin.Evaluate(routineProgress);
						float pCos = curveCos.Evaluate(routineProgress);

						// Mirror of scrollNext: hidden holder 0 grows in from 0 to 0.7, holder 3
						// shrinks to 0, and holders 1 and 2 trade roles.
						float edgeScale = sideLabelScale * routineProgress;
						typesHolder[0].scale = new Vector2(edgeScale, edgeScale);
						typesHolder[0].center = new Unit(-(sideLabelOffset * pSin), SUnit.screenHeight);

						edgeScale = sideLabelScale + sideLabelDownScale * pSin;
						float edgeGray = sideColorOffset + sideColor * pSin;

						typesHolder[1].scale = new Vector2(edgeScale, edgeScale);
						typesHolder[1].center = new Unit(-(sideLabelOffset * pCos), SUnit.screenHeight);
						typesHolder[1].firstChild.color = new Color(edgeGray, edgeGray, edgeGray);

						edgeScale = sideLabelScale + sideLabelDownScale * pCos;
						edgeGray = sideColorOffset + sideColor * pCos;

						typesHolder[2].scale = new Vector2(edgeScale, edgeScale);
						typesHolder[2].center = new Unit((sideLabelOffset * pSin), SUnit.screenHeight);
						typesHolder[2].firstChild.color = new Color(edgeGray, edgeGray, edgeGray);

						edgeScale = sideLabelScale * (1- routineProgress);
						typesHolder[3].scale = new Vector2(edgeScale, edgeScale);
						typesHolder[3].center = new Unit((sideLabelOffset * pCos), SUnit.screenHeight);
					}
					else
					{
						routine = Routine.idle;
						// Adding paintNames.Length keeps the left operand non-negative, so
						// position 0 with three names wraps to 2.
						currentIndex = (currentIndex - 1 + paintNames.Length) % paintNames.Length;
						LanteTra.Application.ExecuteBeforeUpdate(RebuildLables);
						onSlotChanged?.Invoke(slotIndexes[currentIndex]);
						ShowArrows();
					}
				}
				break;
			}
		}

		public override void Remove()
		{
			base.Remove();
			// Drops all subscribers so the removed selector holds no references to them.
			onSlotChanged = null;
		}
	}
}

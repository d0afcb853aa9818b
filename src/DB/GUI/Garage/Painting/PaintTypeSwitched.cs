/*
 * A horizontal picker strip for the paint type that shows the current name in the centre with
 * neighbours to each side. A horizontal swipe starts a scroll routine that Update runs frame by
 * frame, moving, scaling and tinting five label slots along two curves. When the routine finishes,
 * the index steps with wraparound and the labels are rebuilt before the next update. Listeners
 * then get the new PaintPartition and the side arrows slide back in. ChangePartition sets the
 * index directly, with no animation and no event.
 */
using UnityEngine;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using LanteTra;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Garage.Painting
{
	public class PaintTypeSwitched: TexturedRect
	{
		/// <summary>
		/// Raised only when a swipe scroll completes, with the partition at the new index;
		/// ChangePartition does not raise it, and Remove clears all subscribers.
		/// </summary>
		public event System.Action<PaintPartition> onPaintPartitionChanged;

		/// <summary>
		/// While idle, Update does nothing beyond the base update; a scroll routine runs until
		/// routineProgress reaches 1.
		/// </summary>
		Routine routine;

		/// <summary>
		/// Grows by deltaTime * scrollAnimationSpeed, so a scroll lasts about half a second
		/// whatever the frame rate.
		/// </summary>
		float routineProgress = 0;

		/// <summary>
		/// Five slots: 0 and 4 are hidden neighbours that slide in during a scroll, 1 and 3 are the
		/// visible sides, 2 is the centre.
		/// </summary>
		Element[] typesHolder = new Element[5];
		Label[] typesLable = new Label[5];
		TexturedRect[] arrows;

		/// <summary>
		/// Seven names, matched by index with paintPartition, so both arrays must keep the same
		/// order and length.
		/// </summary>
		string[] paintNames =
		{
			Localization.GetString("painting.base"),
			Localization.GetString("painting.gloss"),
			Localization.GetString("painting.mat"),
			Localization.GetString("painting.metallic"),
			Localization.GetString("painting.pearl"),
			Localization.GetString("painting.chamel"),
			Localization.GetString("painting.anodized")
		};

		/// <summary>
		/// Indexed by currentIndex when the change event is raised.
		/// </summary>
		PaintPartition[] paintPartition = 
		{
			PaintPartition.standart,
			PaintPartition.polish,
			PaintPartition.mate,
			PaintPartition.matallic,
			PaintPartition.pearl,
			PaintPartition.chamelion,
			PaintPartition.anodized
		};

		/// <summary>
		/// Shared by all instances; Update evaluates both at routineProgress to get frc and cfr,
		/// which blend the slots between positions.
		/// </summary>
		static AnimationCurve curveSin = Common.CurveDeserealize("0:0:2:2;1:1:0:0");
		static AnimationCurve curveCos = Common.CurveDeserealize("0:1:0:0;1:0:-2.0:-2.0");

		enum Routine
		{
			idle,
			scrollNext,
			scrollPrev
		}

		const float scrollAnimationSpeed = 2f;
		const float sideLabelOffset = 0.3f;
		const float sideLabelScale = 0.7f;
		const float sideLabelDownScale = 0.3f;
		const float sideColor = 0.5f;
		const float sideColorOffset = 0.5f;

		/// <summary>
		/// Index into paintNames of the name shown in the centre slot.
		/// </summary>
		int currentIndex = 0;

		public PaintTypeSwitched()
		{
			Style("width:100%;height:0.2276sh;color:#000a;center:0px;top:0px;")
                .AppendToRoot();

            // Each holder is a zero-size anchor and its label is its only child, which is why
            // RebuildLables and Update tint firstChild.
            for(int j = 0; j < 5; j++)
			{
				typesHolder[j] = new Rect()
					.Style("width:0px;height:0px;top:0.15sh;")
					.AppendTo(this);

				typesLable[j] = new Label(new Unit(0.07f, SUnit.screenHeight),
                                          Font.TextAlign.center,
                                          Font.TextVAlign.top,
                                          null
                                         )
					.Style("center:0px;middle:-0.0451sh;")
					.SetOuter(parentNode)
					.AppendTo(typesHolder[j]) as Label;
			}

			// Hide() returns the element, so the outer slots are hidden and placed in one chain.
			typesHolder[0].Hide().center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			typesHolder[1].center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			typesHolder[2].center = new Unit(0f, SUnit.screenHeight);
			typesHolder[3].center = new Unit(sideLabelOffset, SUnit.screenHeight);
			typesHolder[4].Hide().center = new Unit(sideLabelOffset, SUnit.screenHeight);
			
			// Swipes anywhere on the strip are handled by FingerDown.
			OnFingerDown(FingerDown);

			routine = Routine.idle;

			var atlas = Atlas.Get("painting");

			arrows = new TexturedRect[2];
			arrows[0] = new TexturedRect()
				.SetSprite(atlas["type.switch.arrow"], SpriteSetMode.textureAndSize)
				.Style("top:0.125sh;center:-0.17sh;")
				.AppendTo(this) as TexturedRect;

			// The right arrow reuses the left arrow sprite, flipped with FlopU.
			arrows[1] = new TexturedRect()
				.SetSprite(atlas["type.switch.arrow"].FlopU(), SpriteSetMode.textureAndSize)
				.Style("top:0.125sh;center:0.17sh;")
				.AppendTo(this) as TexturedRect;
			
			// Fills the texts for the initial index 0.
			RebuildLables();
		}

		/// <summary>
		/// Uses the enum's integer value as the index into paintNames; it neither animates nor
		/// raises onPaintPartitionChanged.
		/// </summary>
		public void ChangePartition(PaintPartition partition)
		{
			currentIndex = (int)partition;
			RebuildLables();
		}

		/// <summary>
		/// Puts every slot back in its idle layout and shifts the texts, so after a scroll the
		/// holders never need reordering. Slot j shows the name at currentIndex - 2 + j, wrapped;
		/// adding namesCount keeps it non-negative. Example: currentIndex 0 with 7 names gives
		/// slots 5, 6, 0, 1, 2.
		/// </summary>
		void RebuildLables()
		{
			typesHolder[0].Hide().center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			typesHolder[0].firstChild.color = new Color(sideColor, sideColor, sideColor);

			typesHolder[1].center = new Unit(-sideLabelOffset, SUnit.screenHeight);
			typesHolder[1].scale = new Vector2(sideLabelScale, sideLabelScale);
			typesHolder[1].firstChild.color = new Color(sideColor, sideColor, sideColor);

			typesHolder[2].center = new Unit(0, SUnit.screenHeight);
			typesHolder[2].scale = new Vector2(1f, 1f);
			typesHolder[2].firstChild.color = new Color(1f, 1f, 1f);

			typesHolder[3].center = new Unit(sideLabelOffset, SUnit.screenHeight);
			typesHolder[3].scale = new Vector2(sideLabelScale, sideLabelScale);
            typesHolder[3].firstChild.color = new Color(sideColor, sideColor, sideColor);

			typesHolder[4].Hide().center = new Unit(sideLabelOffset, SUnit.screenHeight);
			typesHolder[4].firstChild.color = new Color(sideColor, sideColor, sideColor);
			
			int namesCount = paintNames.Length;

			for(int j = 0; j < 5; j++)
			{
				typesLable[j].SetText(paintNames[(currentIndex - 2 + j + namesCount) % namesCount]);
			}
		}

		/// <summary>
		/// Slides both arrows outward to ±0.21 and fades them out over 0.1 s while a scroll runs;
		/// ShowArrows reverses this.
		/// </summary>
		void HideArrows()
		{
			arrows[0].Animate(0.1f, new KeyFrame[]
				{
					new LanteTra.UI.Animations.Center(-0.21f),
					new LanteTra.UI.Animations.Opacity(0f)
				});

			arrows[1].Animate(0.1f, new KeyFrame[]
				{
					new LanteTra.UI.Animations.Center(0.21f),
					new LanteTra.UI.Animations.Opacity(0f)
				});
		}

		void ShowArrows()
		{

			arrows[0].Animate(0.1f, new KeyFrame[]
				{
					new LanteTra.UI.Animations.Center(-0.17f),
					new LanteTra.UI.Animations.Opacity(1f)
				});

			arrows[1].Animate(0.1f, new KeyFrame[]
				{
					new LanteTra.UI.Animations.Center(0.17f),
					new LanteTra.UI.Animations.Opacity(1f)
				});
		}

		/// <summary>
		/// Reveals slot 4 so it can grow in from the right; the motion itself happens in Update.
		/// </summary>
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
		/// Watches the updates of this one touch. releaseFinger makes each touch trigger at most
		/// one turn, however far the finger goes afterwards.
		/// </summary>
		void FingerDown(Element sender, Event evnt)
		{
			var touchState = evnt.addParams as FingerTouchState;

			bool releaseFinger = false;

			touchState.onUpdate += delegate(FingerTouchState f)
			{
				if(releaseFinger)
					return;

				// The offset is measured in screen heights, e.g. start x 500, now 380, height 1080
				// gives -0.111, past -0.1, so TurnNext runs.
				var touchOffset = (f.position.x - f.startPosition.x) / LanteTra.UI.GUI.screenHeight;

				if(touchOffset < -0.1f)
				{
					TurnNext();
					releaseFinger = true;
				}
				if(touchOffset > 0.1f)
				{
					TurnPrev();
					releaseFinger = true;
				}
			};
		}

		//Animation
		public override void Update()
		{
			base.Update();

			switch(routine)
			{
			case Routine.idle:
				return;

			case Routine.scrollNext:
				// At 60 fps deltaTime is about 0.0167, so progress takes about 30 frames to reach
				// 1.
				routineProgress += Time.deltaTime * scrollAnimationSpeed;
				if(routineProgress < 1f)
				{
					float frc = curveSin.Evaluate(routineProgress);
					float cfr = curveCos.Evaluate(routineProgress);

					// Slot 1 shrinks linearly from sideLabelScale to 0 as it leaves.
					float scale = sideLabelScale * (1f - routineProgress);
					float color = 1f - sideColorOffset * cfr;

					typesHolder[1].scale = new Vector2(scale, scale);
					typesHolder[1].center = new Unit(-sideLabelOffset * cfr, SUnit.screenHeight);

					scale =  sideLabelScale + sideLabelDownScale * cfr;
					color = 1f - sideColorOffset * frc;
					typesHolder[2].scale = new Vector2(scale, scale);
					typesHolder[2].center = new Unit(-sideLabelOffset * frc, SUnit.screenHeight);
					typesHolder[2].firstChild.color = new Color(color, color, color);
					

					scale = sideLabelScale + sideLabelDownScale * frc;
					color = sideColor + sideColorOffset * frc;
					typesHolder[3].scale = new Vector2(scale, scale);
					typesHolder[3].center = new Unit(sideLabelOffset * cfr, SUnit.screenHeight);
					typesHolder[3].firstChild.color = new Color(color, color, color);

					// Slot 4 grows linearly from 0 to sideLabelScale as it enters.
					scale = sideLabelScale * routineProgress;
					typesHolder[4].scale = new Vector2(scale, scale);

					typesHolder[4].center = new Unit(sideLabelOffset * frc, SUnit.screenHeight);
				}
				else
				{
					// Ending the routine first stops Update from running this branch again; the
					// index then wraps, e.g. 6 becomes (6 + 1) % 7 = 0.
					routine = Routine.idle;
					currentIndex = (currentIndex + 1) % paintNames.Length;

					// Deferred to run before the next update, where it snaps the slots back to the
					// idle layout with the new texts.
					LanteTra.Application.ExecuteBeforeUpdate(RebuildLables);
					if(onPaintPartitionChanged != null)
						onPaintPartitionChanged(paintPartition[currentIndex]);

					ShowArrows();
				}
				break;

			case Routine.scrollPrev:
				routineProgress += Time.deltaTime * scrollAnimationSpeed;
				if(routineProgress < 1f)
				{
					float frc = curveSin.Evaluate(routineProgress);
					float cfr = curveCos.Evaluate(routineProgress);

					// Mirror of scrollNext: slot 0 grows in from the left while slot 3 shrinks
					// away.
					float scale = sideLabelScale * routineProgress;

					typesHolder[0].scale = new Vector2(scale, scale);
					typesHolder[0].center = new Unit(-sideLabelOffset * frc, SUnit.screenHeight);

					scale = sideLabelScale + sideLabelDownScale * frc;
					float color = sideColor + sideColorOffset * frc;

					typesHolder[1].scale = new Vector2(scale, scale);
					typesHolder[1].center = new Unit(-sideLabelOffset * cfr, SUnit.screenHeight);
					typesHolder[1].firstChild.color = new Color(color, color, color);

					scale = sideLabelScale + sideLabelDownScale * cfr;
					color = sideColor + sideColorOffset * cfr;

					typesHolder[2].scale = new Vector2(scale, scale);
					typesHolder[2].center = new Unit(sideLabelOffset * frc, SUnit.screenHeight);
					typesHolder[2].firstChild.color = new Color(color, color, color);

					scale = sideLabelScale * (1f - routineProgress);

					typesHolder[3].scale = new Vector2(scale, scale);
					typesHolder[3].center = new Unit(sideLabelOffset * cfr, SUnit.screenHeight);
				}
				else
				{
					routine = Routine.idle;
					// Adding Length keeps the result non-negative: index 0 becomes (0 - 1 + 7) % 7
					// = 6.
					currentIndex = (currentIndex - 1 + paintNames.Length) % paintNames.Length;

					LanteTra.Application.ExecuteBeforeUpdate(RebuildLables);
					if(onPaintPartitionChanged != null)
						onPaintPartitionChanged(paintPartition[currentIndex]);
					
					ShowArrows();
				}

				break;
			}
		}

		/// <summary>
		/// Dropping the subscribers stops a removed picker from calling listeners.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			onPaintPartitionChanged = null;
		}
	}
}

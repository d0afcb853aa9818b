/*
 * Shows a reward screen for an opened vinyl partition. Execute locks a temporary atlas, adds glow,
 * bracket, icon and label elements to the given parent, and starts an updater that calls Update.
 * Update plays a 1.2-second intro driven by animation curves evaluated at a normalized progress p,
 * then waits until the parent is tapped. The tap starts 0.4-second fades. After 0.4 seconds of
 * outFade, Update calls Remove, which stops the updater, unlocks the atlas, removes the elements
 * and completes the action through the base class. Execute must run first, because Update and the
 * tap handler use the fields it fills.
 */
using System;

using UnityEngine;

using LanteTra;

using LanteTra.UI;

using LanteTra.Tools.Unity;

using DB.Activty;

using DB.Cars.Aero;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Rewards {

	public class VinylOpened:RewardAction {

		/// <summary>
		/// Static, so every instance shares it, and each Execute overwrites it with the atlas that
		/// call locks.
		/// </summary>
		public static Atlas atlas;

		TexturedRect
			backGlow,
			leftBracket,
			rightBracket,
			map,
			labelBack;

		UpdatableObject upObject;

		/// <summary>
		/// Chooses which branch Update runs: initFade from Execute, idle once the intro ends, and
		/// outFade after a tap.
		/// </summary>
		Routine currentRoutine;

		AnimationCurve
			backgroundFade,
			bracketFade,
			bracketMove,
			holderScale,

			mapFade,
			mapOffset,
			branchRotation,
			featherRotation,
			featherFade,
			flagFade,
			flagRotation,

			labelBackFade,
			labelFade,

			rewardFade,
			rewardOffset;

		Element mainHolder;
		
		Label
			textLabel,
			continueLabel;

		VinylPartition partition;
		
		/// <summary>
		/// Seconds that Update has added up since the current routine began; the tap handler resets
		/// it to 0.
		/// </summary>
		float routineProgress;

		public VinylOpened(VinylPartition partition) {
			this.partition = partition;
		}

		protected override void Execute(Action onComplited, Element parentElement) {
			base.Execute(onComplited, parentElement);

			// Locked under the name "vinylsOpened", and Remove unlocks that same name, so the two
			// strings must match.
			atlas = Atlas.LockTemporary("texture/gui/atlas/vinylsOpened/", "vinylsOpened");

			backGlow = new TexturedRect().
				SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly, 0, 0).
				Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;").
				AppendTo(parentElement) as TexturedRect;

			leftBracket = new TexturedRect().
				SetSprite(atlas["bracket"], SpriteSetMode.textureAndSize, 0, 0).
				Style("middle:-0.12sh;z-index:10;").
				AppendTo(parentElement) as TexturedRect;
			
			// FlopU mirrors the same bracket sprite, so the right bracket faces the left one.
			rightBracket = new TexturedRect().
				SetSprite(atlas["bracket"].FlopU(), SpriteSetMode.textureAndSize, 0, 0).
				Style("middle:-0.12sh;z-index:10;").
				AppendTo(parentElement) as TexturedRect;

			mainHolder = new Rect().
				Style("center:0px;middle:-0.1sh;z-index:10;").
				AppendTo(parentElement);

			float height = LanteTra.UI.GUI.screenHeight;

			// The icon sits inside mainHolder, so the scale Update gives the holder also shrinks
			// and grows the icon.
			map = new TexturedRect().
				SetSprite(atlas["vinylIcon"], SpriteSetMode.textureAndSize, 0, 0).
				Style("center:0px;").
				SetOuter(true, null).
				AppendTo(mainHolder) as TexturedRect;

			labelBack = new TexturedRect().
				SetSprite(atlas["textBack"].FlopU(), SpriteSetMode.textureAndSize, 0, 0).
				Style("width:100%;bottom:0.27sh;z-index:10;").
				AppendTo(parentElement) as TexturedRect;

			// The localized format is filled with the partition's name, and the label is a child
			// of labelBack.
			textLabel = new Label(new Unit(0.1f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top, null).
				SetText(Localization.GetFormatetString("race.ending.vinylsOpened",
					LayerPrefab.GetPartitionName(partition)), false).
				SetColorFilling(Color.white, Font.FontColorFilling.solid).
				Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;").
				AppendTo(labelBack) as Label;

			// Starts hidden; Update fades it in on the tick the intro finishes.
			continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top, null).
				SetText(Localization.GetString("race.ending.tapToContinue"), false).
				Style("width:100%;height:0.06sh;bottom:0.02sh;color:#777;z-index:10;").
				Hide().
				AppendTo(parentElement) as Label;

			height = LanteTra.UI.GUI.screenHeight;
			float
				limitLeft = 0.16f * height;

			upObject = new UpdatableObject(Update, -1f);
			upObject.Enable();

			currentRoutine = Routine.initFade;

			backgroundFade = Common.CurveDeserealize("0:0:14.03215:14.03215;0.167:1:0.03061099:0.03061099;0.75:0:0.0286694:0.0286694");

			bracketFade = Common.CurveDeserealize("0:0:2.382092:2.382092;0.5:1:0.5147092:0.5147092");

			bracketMove = Common.CurveDeserealize("0:0:1.619823:1.619823;1:1:0.1322295:0.1322295");

			holderScale = Common.CurveDeserealize("0:0.65:0.1445784:0.1445784;1:1:0.3660065:0.3660065");

			mapFade = Common.CurveDeserealize("0:0:0:0;1:1:0.386245:0.386245");

			mapOffset = Common.CurveDeserealize("0.09999999:0.01:0.004187979:0.004187979;0.995:-0.03:-0.003814205:-0.003814205");
			
			branchRotation = Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");
			
			flagFade = Common.CurveDeserealize("0.25:0:1:1;0.565:1:7.079188:7.079188");
			
			flagRotation = Common.CurveDeserealize("0.25:44.87406:-152.1636:-152.1636;0.55:0:-34.39232:-34.39232");
			
			featherRotation = Common.CurveDeserealize("0.333:-10:166.0991:166.0991;0.666:30:1:1");
			
			featherFade = Common.CurveDeserealize("0.33:0:0.0814249:0.0814249;0.66:1:4.90855:4.90855");


			labelBackFade = Common.CurveDeserealize("0.5:0:5:5;0.7:1:5:5");
			
			labelFade = Common.CurveDeserealize("0.8:0:1:4.999999;1:1:4.999999:1");

			rewardFade = Common.CurveDeserealize("0.45:0:2.016691:2.016691;0.6:1:17.69769:17.69769");

			rewardOffset = Common.CurveDeserealize("0.45:0.09:0.5638691:0.5638691;0.615:0.13:0.02480083:0.02480083");
			
			// Applies the p = 0 state at once, so elements begin at their curve values rather than
			// their appended defaults before the first updater tick.
			Update(0f);

			this.parentElement.onTap += ParentFingerTap;
		}
		
		void ParentFingerTap(Element pSender, Event pEvent) {
			// Taps during the intro are ignored, and so is any tap once outFade has begun.
			if (currentRoutine != Routine.idle) return;

			// pSender is the parent element this handler was added to; removing the handler stops
			// later taps from reaching this instance.
			pSender.onTap -= ParentFingerTap;
			currentRoutine = Routine.outFade;
			// Restarting the clock makes the outFade wait in Update measure the same 0.4 s as the
			// fades started below.
			routineProgress = 0f;

			leftBracket.FadeOut(0.4f);
			rightBracket.FadeOut(0.4f);
			mainHolder.FadeOutRecursively(0.4f);
			labelBack.FadeOutRecursively(0.4f);
			continueLabel.FadeOut(0.4f);
		}

		private enum Routine {
			idle,
			initFade,
			outFade
		}
		
		public void Update(float dT) {
			routineProgress += dT;
			
			switch (currentRoutine) {
				case Routine.initFade: {
					
					// Scales 1.2 seconds onto p from 0 to 1; for example, 0.6 s gives p = 0.5.
					float p = routineProgress / 1.2f;

					// On the tick that reaches 1.2 s, p is clamped to 1 and the routine goes idle,
					// but the code below still applies the final frame at p = 1.
					if (p >= 1f) {
						p = 1f;
						currentRoutine = Routine.idle;
						
						continueLabel.FadeIn(0.2f);
					}
					
					float bf = backgroundFade.Evaluate(p);

					backGlow.color = new Color(1f, 1f, 1f, bf);

					var cl = new Color(1f, 1f, 1f, bracketFade.Evaluate(p));

					leftBracket.color = cl;
					rightBracket.color = cl;

					// The curve value times 0.38 screen heights gives the offset; a value of 0.5
					// places the brackets mirrored at -0.19 sh and +0.19 sh from center.
					float bt = bracketMove.Evaluate(p) * 0.38f;

					leftBracket.center = new Unit(-bt, SUnit.screenHeight);
					rightBracket.center = new Unit(bt, SUnit.screenHeight);

					float hs = holderScale.Evaluate(p);

					mainHolder.scale = new Vector2(hs, hs);

					cl = new Color(1f, 1f, 1f, mapFade.Evaluate(p));
					
					map.color = cl;
					map.middle = new Unit(mapOffset.Evaluate(p), SUnit.screenHeight);

					labelBack.color = new Color(1f, 1f, 1f, labelBackFade.Evaluate(p));
					// The RGB values 109, 207 and 246 over 255 match the #6dcff6 in the label's
					// style, so only the alpha animates.
					textLabel.color = new Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(p));

					break;
				}
				case Routine.outFade: {
					
					// The elements are already fading from the calls made on tap; this branch only
					// waits until 0.4 s have passed.
					if (routineProgress >= 0.4f) {
						Remove();
					}
					break;
				}
			}
		}
		
		public void Remove() {
			// Disabled first, so no further Update tick runs against elements that are being
			// removed.
			upObject.Disable();

			Atlas.UnlockTemporary("vinylsOpened");
			
			mainHolder.Remove();
			leftBracket.Remove();
			rightBracket.Remove();
			backGlow.Remove();
			labelBack.Remove();
			continueLabel.Remove();

			// Completes the reward action through the base class once cleanup is done.
			Complited();
		}
	}
}

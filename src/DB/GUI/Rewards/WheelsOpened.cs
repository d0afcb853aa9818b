/*
 * Shows a reward screen for opened wheels, with the same flow as the vinyl reward. Execute locks a
 * temporary atlas, adds glow, brackets, an icon and labels to the parent, and starts an updater.
 * Update plays a 1.2-second curve-driven intro, then idles until the parent is tapped. After a tap
 * it waits 0.4 seconds of outFade and then calls Remove. Remove stops the updater, unlocks the
 * atlas, removes the top-level elements and completes the action through the base class.
 */
using UnityEngine;

using LanteTra;

using LanteTra.UI;

using LanteTra.Tools.Unity;

using DB.Cars;
using DB.Activty;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Rewards {

	public class WheelsOpened : RewardAction {

		/// <summary>
		/// Static and shared by all instances; every Execute replaces it.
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
		/// Moves from initFade (set in Execute) to idle when the intro ends, then to outFade on the
		/// first tap while idle.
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

		WheelsPartition partition;
		
		/// <summary>
		/// Seconds elapsed in the current routine, built up by Update and set back to 0 when
		/// outFade starts.
		/// </summary>
		float routineProgress;

		public WheelsOpened(WheelsPartition partition) {
			this.partition = partition;
		}

		protected override void Execute(System.Action onComplited, Element parentElement) {
			base.Execute(onComplited, parentElement);

			// The name "wheelsOpened" here must match the one passed to UnlockTemporary in Remove.
			atlas = Atlas.LockTemporary("texture/gui/atlas/wheelsOpened/", "wheelsOpened");

			backGlow = new TexturedRect().
				SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly, 0, 0).
				Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;").
				AppendTo(parentElement) as TexturedRect;

			leftBracket = new TexturedRect().
				SetSprite(atlas["bracket"], SpriteSetMode.textureAndSize, 0, 0).
				Style("middle:-0.12sh;z-index:10;").
				AppendTo(parentElement) as TexturedRect;
			
			// The right bracket reuses the left sprite, mirrored horizontally with FlopU.
			rightBracket = new TexturedRect().
				SetSprite(atlas["bracket"].FlopU(), SpriteSetMode.textureAndSize, 0, 0).
				Style("middle:-0.12sh;z-index:10;").
				AppendTo(parentElement) as TexturedRect;

			mainHolder = new Rect().
				Style("center:0px;middle:-0.1sh;z-index:10;").
				AppendTo(parentElement);

			float height = LanteTra.UI.GUI.screenHeight;

			// Placed inside mainHolder, so the holder's animated scale carries over to this icon.
			map = new TexturedRect().
				SetSprite(atlas["wheelIcon"], SpriteSetMode.textureAndSize, 0, 0).
				Style("center:0px;").
				SetOuter(true, null).
				AppendTo(mainHolder) as TexturedRect;

			labelBack = new TexturedRect().
				SetSprite(atlas["textBack"].FlopU(), SpriteSetMode.textureAndSize, 0, 0).
				Style("width:100%;bottom:0.27sh;z-index:10;").
				AppendTo(parentElement) as TexturedRect;

			// Unlike the vinyl screen, the text is a plain localized string with no partition name
			// in it.
			textLabel = new Label(new Unit(0.1f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top, null).
				SetText(Localization.GetString("race.ending.wheelsOpened"), false).
				Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;").
				AppendTo(labelBack) as Label;

			// Kept hidden through the intro and faded in by Update when the routine reaches idle.
			continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top, null).
				SetText(Localization.GetString("race.ending.tapToContinue"), false).
				Style("width:100%;height:0.06sh;bottom:0.02sh;color:#777;z-index:10;").
				Hide().
				AppendTo(parentElement) as Label;

			height = LanteTra.UI.GUI.screenHeight;
			float
				limitLeft = 0.16f * height;

			// Hooks Update into per-frame ticks; Remove disables this object again.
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
			
			// Runs the p = 0 frame straight away, so the curves set the starting opacity and
			// layout before any tick.
			Update(0f);

			// The handler ignores taps until the intro is over.
			this.parentElement.onTap += ParentFingerTap;
		}
		
		void ParentFingerTap(Element pSender, Event pEvent) {
			if (currentRoutine != Routine.idle) return;

			// Unsubscribing from the sender, which is the parent, means only one tap can start the
			// exit.
			pSender.onTap -= ParentFingerTap;
			currentRoutine = Routine.outFade;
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
					
					// 1.2 seconds map onto p from 0 to 1; 0.3 s, for example, gives p = 0.25.
					float p = routineProgress / 1.2f;

					// Clamping lets the last intro frame land exactly at p = 1 in the same tick
					// that switches to idle.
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

					// The brackets move apart symmetrically by the curve value times 0.38 sh; a
					// value of 1 puts them at ±0.38 sh.
					float bt = bracketMove.Evaluate(p) * 0.38f;

					leftBracket.center = new Unit(-bt, SUnit.screenHeight);
					rightBracket.center = new Unit(bt, SUnit.screenHeight);

					float hs = holderScale.Evaluate(p);

					// Uniform scale on both axes, applied to the holder and the icon inside it.
					mainHolder.scale = new Vector2(hs, hs);

					cl = new Color(1f, 1f, 1f, mapFade.Evaluate(p));
					
					map.color = cl;
					map.middle = new Unit(mapOffset.Evaluate(p), SUnit.screenHeight);

					labelBack.color = new Color(1f, 1f, 1f, labelBackFade.Evaluate(p));
					// The RGB equals the label's style colour #6dcff6 as fractions of 255, so this
					// only changes the alpha.
					textLabel.color = new Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(p));

					break;
				}
				case Routine.outFade: {
					
					// Waits the same 0.4 s used by the FadeOut calls made on tap before tearing
					// down.
					if (routineProgress >= 0.4f) {
						Remove();
					}
					break;
				}
			}
		}
		
		public void Remove() {
			// Stopping the updater first keeps Update from running on removed elements.
			upObject.Disable();

			Atlas.UnlockTemporary("wheelsOpened");
			
			mainHolder.Remove();
			leftBracket.Remove();
			rightBracket.Remove();
			backGlow.Remove();
			labelBack.Remove();
			continueLabel.Remove();

			
			// Completes the action through the base class after everything is removed.
			Complited();
		}
	}
}

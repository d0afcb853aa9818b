/*
 * Plays a "region opened" reward screen and waits for a tap before closing. Execute locks the
 * atlas, builds the glow, brackets, map, label and continue text, marks the region open and
 * registers Update. During initFade, Update drives colours, positions and scale from curves over a
 * fixed time. When the intro ends it shows the continue text and goes idle. A tap while idle
 * starts a 0.4 second fade-out, after which Remove frees everything and calls Complited.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.Activty;

namespace DB.GUI.Race.RaceEnded {

	public class RegionOpened : RewardAction
	{
		
		/// <summary>
		/// Static, so it holds the atlas of whichever instance ran Execute most recently; Remove
		/// unlocks it by name.
		/// </summary>
		public static Atlas atlas;
		
		private TexturedRect backGlow;
		private TexturedRect leftBracket;
		private TexturedRect rightBracket;
		private TexturedRect map;
		private TexturedRect labelBack;
		
		private UpdatableObject upObject;
		
		private enum Routine {
			idle,
			initFade,
			outFade
		}

		private Routine currentRoutine;
		
		/// <summary>
		/// Picks the map sprite "region_" plus this number, and is the value passed to
		/// Region.OpenRegion.
		/// </summary>
		private int region;
		
		private float routineProgress;
		
		private AnimationCurve backgroundFade;
		private AnimationCurve bracketFade;
		private AnimationCurve bracketMove;
		private AnimationCurve holderScale;
		private AnimationCurve mapFade;
		private AnimationCurve mapOffset;
		private AnimationCurve branchRotation;
		private AnimationCurve featherRotation;
		private AnimationCurve featherFade;
		private AnimationCurve flagFade;
		private AnimationCurve flagRotation;
		private AnimationCurve labelBackFade;
		private AnimationCurve labelFade;
		private AnimationCurve rewardFade;
		private AnimationCurve rewardOffset;
		
		private Element mainHolder;
		
		private Label textLabel;
		private Label continueLabel;
		
		public RegionOpened (int region)
		{
			
			this.region = region;
			
		}
		
		protected override void Execute( System.Action onComplited, Element parentElement )
		{
			
			base.Execute( onComplited, parentElement);
			
			atlas = Atlas.LockTemporary("texture/gui/atlas/regionOpened/", "regionOpened");
			
			backGlow = (TexturedRect) new TexturedRect()
				.SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly)
				.Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;")
				.AppendTo(parentElement);
			
			leftBracket = (TexturedRect) new TexturedRect()
				.SetSprite(atlas["bracket"], SpriteSetMode.textureAndSize)
				.Style("middle:-0.12sh;z-index:10;")
				.AppendTo(parentElement);
			
			rightBracket = (TexturedRect) new TexturedRect()
				.SetSprite(atlas["bracket"].FlopU(), SpriteSetMode.textureAndSize)
				.Style("middle:-0.12sh;z-index:10;")
				.AppendTo(parentElement);
			
			// Parent of the map; Update scales it as a whole, and removing it also removes the
			// map.
			mainHolder = new LanteTra.UI.Rect()
				.Style("center:0px;middle:-0.1sh;z-index:10;")
				.AppendTo(parentElement);
			
			float scale = LanteTra.UI.GUI.screenHeight;

			map = (TexturedRect) new TexturedRect()
				.SetSprite(atlas["region_" + region], SpriteSetMode.textureAndSize)
				.Style("center:0px;")
				.SetOuter(true)
				.AppendTo(mainHolder);
			
			labelBack = (TexturedRect) new TexturedRect()
				.SetSprite(atlas["textBack"].FlopU(), SpriteSetMode.textureAndSize)
				.Style("width:100%;bottom:0.27sh;z-index:10;")
				.AppendTo(parentElement);
			
			textLabel = (Label) new Label(new Unit(0.1f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
				.SetText(Localization.GetString("race.ending.regionOpened"))
				.Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;")
				.AppendTo(labelBack);
			
			// Hidden until the intro finishes, so the tap prompt appears only when a tap will be
			// accepted.
			continueLabel = (Label) new Label(new Unit(0.05f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
				.SetText(Localization.GetString("race.ending.tapToContinue"))
				.Style("width:100%;height:0.06sh;bottom:0.02sh;color:#777;z-index:10;")
				.Hide()
				.AppendTo(parentElement);
			
			float width = LanteTra.UI.GUI.screenHeight;
			float side = width * 0.16f;

			upObject = new UpdatableObject(Update);
			upObject.Enable();

			currentRoutine = Routine.initFade;

			backgroundFade = Common.CurveDeserealize("0:0:14.03215:14.03215;0.167:1:0.03061099:0.03061099;0.75:0:0.0286694:0.0286694");
			bracketFade = Common.CurveDeserealize("0:0:2.382092:2.382092;0.5:1:0.5147092:0.5147092");
			bracketMove = Common.CurveDeserealize("0:0:1.619823:1.619823;1:1:0.1322295:0.1322295");
			holderScale = Common.CurveDeserealize("0:0.65:0.1445784:0.1445784;1:1:0.3660065:0.3660065");
			mapFade = Common.CurveDeserealize("0:0:0:0;1:1:0.386245:0.386245");
			mapOffset = Common.CurveDeserealize("0.09722222:-0.0001858736:0.004187979:0.004187979;1:-0.09:-0.003814205:-0.003814205");
			branchRotation = Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");
			branchRotation = Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");
			flagFade = Common.CurveDeserealize("0.25:0:1:1;0.565:1:7.079188:7.079188");
			flagRotation = Common.CurveDeserealize("0.25:44.87406:-152.1636:-152.1636;0.55:0:-34.39232:-34.39232");
			featherRotation = Common.CurveDeserealize("0.333:-10:166.0991:166.0991;0.666:30:1:1");
			featherFade = Common.CurveDeserealize("0.33:0:0.0814249:0.0814249;0.66:1:4.90855:4.90855");
			labelBackFade = Common.CurveDeserealize("0.5:0:5:5;0.7:1:5:5");
			labelFade = Common.CurveDeserealize("0.8:0:1:4.999999;1:1:4.999999:1");
			rewardFade = Common.CurveDeserealize("0.45:0:2.016691:2.016691;0.6:1:17.69769:17.69769");
			rewardOffset = Common.CurveDeserealize("0.45:0.09:0.5638691:0.5638691;0.615:0.13:0.02480083:0.02480083");

			// Applies the progress-0 frame at once, so elements do not show with their default
			// colours before the first update.
			Update(0.0f);
			
			// Taps are handled through the parent, so a tap anywhere on it counts.
			this.parentElement.onTap += ParentFingerTap;
			
			// Runs when the screen starts, not when it is dismissed.
			Region.OpenRegion(region);

		}
		
		private void ParentFingerTap (Element pSender, LanteTra.UI.Event pEvent)
		{
			
			// Taps during the intro or the fade-out are ignored; the handler removes itself so the
			// fade-out starts only once.
			if (currentRoutine == Routine.idle)
			{
				
				pSender.onTap -= ParentFingerTap;
				
				currentRoutine = Routine.outFade;
				
				routineProgress = 0.0f;
				
				leftBracket.FadeOut(0.4f);
				rightBracket.FadeOut(0.4f);
				mainHolder.FadeOutRecursively(0.4f);
				labelBack.FadeOutRecursively(0.4f);
				continueLabel.FadeOut(0.4f);
				
			}
			
		}
		
		public void Update( float dT )
		{

			// Real elapsed time is accumulated here; each routine reads it in its own way.
			routineProgress += dT;
			
			switch (currentRoutine)
			{
				
				case Routine.initFade: {
					
					// The intro lasts 1.2 seconds: after 0.6 seconds, every curve is evaluated at
					// 0.5.
					float progress = routineProgress / 1.2f;
					
					// Clamped so the last frame uses the curve end values; the state change
					// ensures this block runs only once.
					if (progress >= 1.0f)
					{
						progress = 1.0f;
						currentRoutine = Routine.idle;
						continueLabel.FadeIn(0.2f);
					}
					
					float backGlowAlpha = backgroundFade.Evaluate(progress);
					backGlow.color = new Color(1.0f, 1.0f, 1.0f, backGlowAlpha);
					
					Color bracketColor = new Color(1.0f, 1.0f, 1.0f, bracketFade.Evaluate(progress));
					leftBracket.color = bracketColor;
					rightBracket.color = bracketColor;
					
					// Brackets move apart symmetrically, at most 0.38 screen heights either side
					// of centre when the curve reaches 1.
					float bracketUnit = bracketMove.Evaluate(progress) * 0.38f;
					leftBracket.center = new Unit(-bracketUnit, SUnit.screenHeight);
					rightBracket.center = new Unit(bracketUnit, SUnit.screenHeight);
					
					float holderScaleValue = holderScale.Evaluate(progress);
					mainHolder.scale = new Vector2(holderScaleValue, holderScaleValue);
					
					bracketColor = new Color(1.0f, 1.0f, 1.0f, mapFade.Evaluate(progress));
					map.color = bracketColor;
					map.middle = new Unit(mapOffset.Evaluate(progress), SUnit.screenHeight);
					
					labelBack.color = new Color(1.0f, 1.0f, 1.0f, labelBackFade.Evaluate(progress));
					
					// The RGB matches the label's style colour, so only the alpha animates.
					textLabel.color = new Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(progress));

					break;
				}
				
				case Routine.outFade: {
					
					// 0.4 seconds matches the fade-out length started in ParentFingerTap.
					if (routineProgress >= 0.4f)
					{
						Remove();
					}
					
					break;
				}
			}
		}
		
		public void Remove ()
		{
			
			// Stopped first, so Update cannot call Remove again in a later frame.
			upObject.Disable();
			
			Atlas.UnlockTemporary("regionOpened");
			
			// Removing labelBack also removes its child textLabel; the map goes with mainHolder.
			mainHolder.Remove();
			leftBracket.Remove();
			rightBracket.Remove();
			backGlow.Remove();
			labelBack.Remove();
			continueLabel.Remove();
			
			Complited();

		}
		
	}

}

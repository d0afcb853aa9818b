/*
 * Hints are small popups attached to a tapped element: Text.Bind adds a tap handler that creates a
 * text hint above the target. _Hint defers its content to the first Update, where Init lets
 * subclasses add content and compute size. It then plays a 0.3-second fade and perspective unfold
 * and stays idle. Any finger-down on the root removes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanteTra.UI;
using DB.GUI.Hints;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Hints {
	public abstract class _Hint : Panel {
		protected Atlas atlasShared;
		Panel shade;
		Element arrow;
		Element bindedRoot;
		/// <summary>
		/// The base constructor runs before a subclass assigns its own fields, such as Text.text,
		/// which is why content creation waits for Init.
		/// </summary>
		protected _Hint(Element parent) : base(new ScreenHeight(0.0118f)) {
			atlasShared = Atlas.Get("shared");
			SetSprite(atlasShared["hints.background"], new Unit(9f));
			Style("width:300px;height:60px;z-index:30;").AppendTo(parent).SetOuter(parent.root);
			arrow = new TexturedRect()
				.SetSprite(atlasShared["hints.arrow"], SpriteSetMode.textureAndSize)
				.Style("center:0px;bottom:-0.049sh;color:#fff0;")
				.AppendTo(this)
				.SetOuter(parent.root)
			;
			IgnoreEvents();
		}

		bool inited = false;
		void Init() {
			inited = true;
			CreateAddContent();
			PrepareToPerspective();
			currentRoutine = Routine.fadeIn;
			routineProgress = 0f;
			bindedRoot = root;
			bindedRoot.OnFingerDown(RootFingerDown);
			shade = new Panel(new ScreenHeight(0.213f))
				.SetSprite(atlasShared["hints.shade"], new Unit(10f))
				.Style("width:100%;height:100%;pixel-correction:-0.213#sh;z-index:-2;color:#fff0;")
				.SetOuter(root)
				.AppendTo(this)
				as Panel
			;
			// Size is computed after CreateAddContent because Text measures its label.
			Vector2 size = CalculateSize();
			width = new Unit(size.x);
			height = new Unit(size.y);
		}

		void RootFingerDown(Element sendder, LanteTra.UI.Event evnt) {
			Remove();
		}

		enum Routine {
			fadeIn,
			idle,
		}
		Routine currentRoutine;
		float routineProgress;
		protected virtual void FadeProgress(float progress) {
			// The rotation pivot sits just above the box, where the arrow is. The tilt eases from
			// about 1.57 radians to zero as progress goes from 0 to 1.
			Vector2 targetCenter = v2Position + new Vector2(0.50f*v2Size.x, 1.0f*v2Size.y + LanteTra.UI.GUI.screenHeight * 0.045f);
			SetPerspectiveRotation(new PerspectiveParams(targetCenter, new Vector2((1.0f-progress)*1.57f, 0f), 1.0f, 1.0f));

			Color col = new Color(1f, 1f, 1f, LanteTra.Math.Interpolation.HermiteCubicSimple(0f, 1f, progress));
			shade.color = col;
			color = col;
			arrow.color = col;
		}
		protected virtual void CreateAddContent() {
		}
		protected virtual Vector2 CalculateSize() {
			return new Vector2(0.045f, 0.045f)*LanteTra.UI.GUI.screenHeight;
		}
		public override void Update() {
			base.Update();
			if(!inited) {
				Init();
			}
			switch (currentRoutine) {
			case Routine.fadeIn:
				// Reaches 1 after 0.3 seconds, then clamps and switches to idle.
				routineProgress += Time.deltaTime / 0.3f;
				if(routineProgress >= 1f) {
					routineProgress = 1f;
					currentRoutine = Routine.idle;
				}
				FadeProgress(routineProgress);
				break;
			case Routine.idle:
				break;
			}
		}
		public override void Remove () {
			if(bindedRoot != null) {
				bindedRoot.OnFingerDown_Remove(RootFingerDown);
			}
			base.Remove();
		}
	}
	public class Text : _Hint {
		Label textLabel;
		string text;

		Text(string text, Element parent) : base(parent) {
			this.text = text;
		}
		protected override void CreateAddContent () {
			base.CreateAddContent();
			textLabel = new Label(new ScreenHeight(0.037f), Font.TextAlign.left, Font.TextVAlign.top)
				.SetAutosize(false, false)
				.SetTextAreaSize(new Vector2(0.7f, 0.06f)*LanteTra.UI.GUI.screenHeight)
				.SetText(text, true)
				.Style("width:10px;height:10px;top:0.008sh;left:0.015sh;")
				.AppendTo(this)
				as Label
			;
		}
		protected override void FadeProgress (float progress) {
			base.FadeProgress (progress);
			// The text slides up from 0.07sh to 0.008sh while it fades in.
			textLabel.top = new ScreenHeight(Mathf.Lerp(0.07f, 0.008f, LanteTra.Math.Interpolation.HermiteCubicSimple(1f, 0f, progress)));
			textLabel.color = new Color(1f, 1f, 1f, progress);
		}
		protected override Vector2 CalculateSize () {
			Vector2 sizeSrc = base.CalculateSize();
			Vector2 adding = textLabel.fontParams.calculatedSize;
			// With sh=1000, the base size is 45 and 20 is removed on each axis, so each side ends
			// up as the text size plus 25 pixels of padding.
			adding.y -= LanteTra.UI.GUI.screenHeight * 0.020f;
			adding.x -= LanteTra.UI.GUI.screenHeight * 0.020f;
			return sizeSrc + adding;
		}
		/// <summary>
		/// Every tap creates a new hint, and StopPropagation keeps the tap from reaching outer
		/// elements.
		/// </summary>
		public static void Bind(Element target, string text) {
			target.onTap += (s, e) => {
				Text h = new Text(text, target);
				h.center = new Unit(0f);
				h.top = new ScreenHeight(-0.12f);
				e.StopPropagation();
			};
		}
	}
}

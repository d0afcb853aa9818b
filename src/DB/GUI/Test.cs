/*
 * Builds a full-screen debug view with a text label and five draggable sprite buttons, taken from
 * a test atlas registered here. Each button tints on finger over. On finger down it follows that
 * finger until it lifts, using a "binded" attribute to block the other handlers meanwhile. Update
 * advances RotationController and writes its angle to the label every frame.
 */
using System.Text;
using System.Collections.Generic;
using LanteTra.UI;

using UnityEngine;

using Font = LanteTra.UI.Font;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI {
	public class Test : TexturedRect {
		
		string[] logs;
		Label statusLabel;
		StringBuilder sb;


		public Test() {
			this.
				Style("width:100%;height:100%;color:#000000;").
				AppendToRoot();

			// Twenty lines of log history, seeded with "0" through "19".
			logs = new string[20];
			statusLabel = new Label(new Unit(0.03f, SUnit.screenHeight), Font.TextAlign.left, Font.TextVAlign.top, null).
				SetLineHeight(1f).
				SDF_SetThreshold(0.2f, 0.65f).
				SetText(string.Empty, false).
				Style("width:100%;height:100px;left:0.1sh;bottom:0.06sh;z-index:10;color:#fff;").
				AppendTo(this) as Label;

			sb = new StringBuilder();
			for (int i = 0; i < logs.Length; i++) {
				logs[i] = i.ToString();
				sb.AppendLine(logs[i]);
			}

			// The last argument converts atlas sizes into screen-height units; for example, 250
			// becomes 0.5 sh.
			LanteTra.UI.Atlas.Add("test", Resources.Load("texture/gui/atlas/test/atlas") as Texture2D,
				(Resources.Load("texture/gui/atlas/test/map") as TextAsset).text, (float size) => { return new Unit(size / 500f, SUnit.screenHeight); });

			RotationController.Init();

			for (int i = 0; i < 5; i++) {
				
				Element menuButton = new TexturedRect().
					SetSprite(LanteTra.UI.Atlas.Get("test")["menu." + i], SpriteSetMode.textureAndSize).
					Style(";top:" + i*100 + "px;left:" + (100+i*160) + "px;z-index:20;").
					AppendTo(this);

				menuButton.OnFingerOver((s, e) => {
					if (s.attr.ContainsKey("binded")) return;

					s.StopAnimation(false).Animate(0.3f, new Animations.Color(Color.red), new Animations.PixrlCorrection(-10f));
				}).OnFingerOut((s, e) => {
					FingerTouchState st = e.addParams as FingerTouchState;

					// While dragging, finger-out is ignored unless the touch has ended, so the
					// tint resets only on release.
					if (s.attr.ContainsKey("binded") && st.state != FingerState.touchEnded) return;

					s.StopAnimation(false).Animate(0.3f, new Animations.Color(Color.white), new Animations.PixrlCorrection(0f));
				});
				menuButton.OnFingerDown((s, e) => {
					if (s.attr.ContainsKey("binded")) return;

					s.SetAttribute("binded", true);

					// The touch's offset inside the button is subtracted in onUpdate, so the
					// grabbed point stays under the finger.
					Vector2 positionOffset = e.relCursorPoint;

					(s as TexturedRect).SetSprite(Atlas.Get("test")["menu." + (e.addParams as FingerTouchState).fingerId],
							SpriteSetMode.textureAndSize);

					(e.addParams as FingerTouchState).onUpdate += (f) => {
						s.left = new Unit(f.position.x - positionOffset.x);
						s.top = new Unit(f.position.y - positionOffset.y);
					};
					(e.addParams as FingerTouchState).onEnded += (f) => {
						RotationController.Init();
						// Clearing "binded" lets the over, out and down handlers act again on the
						// next touch.
						s.attr.Remove("binded");
					};
				});
			}
		}

		void AddString(string text) {
			// Shifts every entry up one and drops the oldest, then stores text last and rebuilds
			// the label from all 20 lines.
			sb.Length = 0;

			for (int i = 1; i < logs.Length; i++) {
				logs[i-1] = logs[i];
				sb.AppendLine(logs[i-1]);
			}

			logs[logs.Length - 1] = text;
			sb.AppendLine(text);

			statusLabel.SetText(sb.ToString(), false);
		}

		public override void Update() {
			base.Update();
			RotationController.Update();
			// Overwrites the label text on every frame.
			statusLabel.SetText(" rotation angle:" + RotationController.angle, false);
		}
	}
}

/*
 * Shows toast banners one at a time; each slides down from above the screen and fades in. Create
 * shows a toast at once when none is showing, locking the "toast" atlas and setting the busy flag;
 * otherwise it queues the text and icon. Tapping a toast's close area animates it back up and then
 * removes it. Removal runs CheckQueue, which shows the next queued toast or unlocks the atlas and
 * clears the busy flag.
 */
using LanteTra.UI;
using LanteTra.UI.Animations;
using System.Collections.Generic;
using UnityEngine;
using Color = UnityEngine.Color;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI {
	public enum ToastIcon {
		upgrades,
		quest,
		chests,
		resource
	}
	public class ToastMessage: TileTextureRect {
		private struct QueueElement {
			public QueueElement(string mainText, ToastIcon icon) {
				this.mainText = mainText;
				this.icon = icon;
			}
			public string mainText;
			public ToastIcon icon;
		}
		/// <summary>
		/// The queue and busy flag are static, shared by every toast.
		/// </summary>
		static Queue<QueueElement> queue;
		static bool buisy;
		Atlas atlas;
		/// <summary>
		/// The duration in seconds of both the slide-in and the slide-out.
		/// </summary>
		private const float timing = 0.4f;
		Label mainText;
		Element closeArea;

		static ToastMessage() {
			queue = new Queue<QueueElement>(10);
		}

		protected ToastMessage(string mainText, ToastIcon chests) {
			atlas = Atlas.Get("toast");
			AtlasSprite spr = atlas["toast.back"];
			float sh = LanteTra.UI.GUI.screenHeight;
			// The background texture is sized 0.1184sh by 0.1763sh.
			SetTexture(spr.texture, spr.uv, new Vector2(0.1184f * sh, 0.1763f * sh), Vector2.zero);
			this.mainText = new Label(
					0.05f.sh(),
					Font.TextAlign.center,
					Font.TextVAlign.top
				).SetText(mainText, false)
				.SDF_SetThreshold(0.03f, 0.5f)
				.SetColorFilling(new Color(0.972f, 0.949f, 0.65f), Font.FontColorFilling.solid)
				.Style("width:100%;height:100%;pixel-correction:0,0.17,0,0.17#sh;top:0.01sh;")
				.AppendTo(this) as Label;
			// Slides from the styled top of -0.17sh down to 0 while alpha rises from 0 to 1.
			Animate(
				timing,
				CurvesPrefab.smoothStop,
				new KeyFrame[] {
					new LanteTra.UI.Animations.Top(0),
					new LanteTra.UI.Animations.Color(new Color(1,1,1, 0), new Color(1,1,1, 1))
				}
			);
			closeArea = new Rect()
				.Style("width:0.1315sh;height:0.1315sh;right:0px;")
				.AppendTo(this)
				.OnTap((s, e) => {
					RemoveToast();
				});
			new TexturedRect()
				.SetSprite(
					atlas["button.close"],
					SpriteSetMode.textureAndSize
				)
				.Style("right:0.0289sh;middle:-0.01sh;")
				.AppendTo(closeArea);
			Element iconHolder = new TexturedRect()
				.Style("color:#d9d9d9;width:0.1315sh;height:0.1315sh;")
				.AppendTo(this);
			switch (chests) {
				case ToastIcon.upgrades:
					new TexturedRect()
						.SetSprite(atlas["icon.upgrades"], SpriteSetMode.textureAndSize)
						.Style("center:0px;middle:0px;")
						.AppendTo(iconHolder);
					break;
				case ToastIcon.chests:
					new TexturedRect()
						.SetSprite(atlas["icon.chest"], SpriteSetMode.textureAndSize)
						.Style("center:0px;middle:0px;")
						.AppendTo(iconHolder);
					break;
				case ToastIcon.resource:
					new TexturedRect()
						.SetSprite(atlas["icon.resource"], SpriteSetMode.textureAndSize)
						.Style("center:0px;middle:0px;")
						.AppendTo(iconHolder);
					break;
				case ToastIcon.quest:
					new TexturedRect()
						.SetSprite(atlas["icon.upgrades"], SpriteSetMode.textureAndSize)
						.Style("center:0px;middle:0px;")
						.AppendTo(iconHolder);
					break;
			}
		    FadeInChildrenRecursively(timing);
		    // Starts just above the screen, with z-index 200 keeping it over other elements.
		    Style("top:-0.17sh;z-index:200;width:100%;height:0.1763sh;").AppendToRoot();
		}
		public static void Create(string mainText, ToastIcon chests) {
			if (!buisy) {
				Atlas atlas = Atlas.LockTemporary(
					"texture/gui/atlas/toast/", "toast"
				);
				var e = new ToastMessage(mainText, chests);
				buisy = true;
			} else {
				queue.Enqueue(new QueueElement(mainText, chests));
			}
		}
		/// <summary>
		/// Runs on each removal, so queued toasts keep the atlas locked until the last one closes.
		/// </summary>
		static void CheckQueue() {
			if (queue.Count > 0) {
				var qe = queue.Dequeue();
				var m = new ToastMessage(qe.mainText, qe.icon);
			} else {
				Atlas.UnlockTemporary("toast");
				buisy = false;
			}
		}
		/// <summary>
		/// Passes Remove as the completion action, so the next queued toast appears only after this
		/// one has slid out.
		/// </summary>
		void RemoveToast() {
			Animate(
				timing,
				CurvesPrefab.smoothStart,
				Remove,
				new KeyFrame[] {
					new LanteTra.UI.Animations.Top(-0.17f),
					new LanteTra.UI.Animations.Color(new Color(1,1,1, 1), new Color(1,1,1, 0))
				}
			);
			FadeOutChildrenRecursively(timing);
		}
		public override void Remove() {
			base.Remove();
			CheckQueue();
		}
	}
}

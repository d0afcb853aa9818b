/*
 * Base for modal popups: a full-screen dimmed overlay holding a centred window with a header, a
 * framed container, a glow, an optional close button and optional text. The constructor builds the
 * window and attaches it to the root. It blocks taps and finger-downs from reaching anything
 * behind, pushes an Escape handler and records itself as the current window. Remove undoes this
 * once, fires onClosed and starts the next action in the static queue, which CheckOverlay fills
 * while a window is open.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DB.GUI;
using DB.Progress;
using LanteTra.UI;
using Font = LanteTra.UI.Font;

namespace DB.GUI
{
	public class NotificatorBase : TileTextureRect
	{
		protected Border			_container;
		private Border				glow;
		private TexturedRect		closeButton;

		protected Label				textLabel;
		private Label				headerLabel;
		private LanteTra.Environment	activeEnvironment;


		public Element				container { get { return _container; } }
		private static NotificatorBase	currentWindow;


		public TileTextureRect windowBack { get; protected set; }

		public NotificatorBase(string title, string text = null, bool needCloseButton = true ) 
		{
			Atlas atlas = Atlas.Get("shared");

			AtlasSprite sprite = atlas["notification.back.dark"];

			windowBack = (new TileTextureRect()).SetTexture(sprite.texture, sprite.uv, new Vector2(120, 32 * sprite.height.value / sprite.width.value)).
				Style("center:0px;middle:0px;width:0.7026sh;height:0.4052sh;z-index:10;").SetName("windowsBack").AppendTo(this) as TileTextureRect;


			sprite = atlas["screen.shader"];
			// The popup element itself becomes the overlay, full screen at z-index 250, with its
			// alpha animating from 0 to 0.65 over 0.25 seconds.
			SetTexture(sprite.texture, sprite.uv, new Vector2(100, 70));
				Style("width:100%;height:100%;z-index:250;color:#fff0;").Animate(0.25f,
					new LanteTra.UI.KeyFrame[] { new LanteTra.UI.Animations.Color (new Color (1, 1, 1, 0.65f)) }
				);


			Element header	= new TexturedRect().SetSprite(atlas["notification.header"], SpriteSetMode.textureAndSize).Style("width:100%;z-index:20;").SetName("Header").AppendTo(windowBack);
			headerLabel = new Label(new Unit(0.052f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top).SetText(title).
				SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient).Style("width:100%;height:0.1sh;top:0.005sh;").AppendTo(header) as Label;

			_container	= new Border(new Unit(0.0078f, SUnit.screenHeight)).SetSprite(atlas["notification.border"], new Unit(6)).
				Style("width:100%;height:100%;pixel-correction:-0.0026#sh;z-index:10;").SetName("Container").SetOuter(true).AppendTo(windowBack) as Border;
			glow		= new Border(new Unit(0.23f, SUnit.screenHeight)).SetSprite(atlas["notification.glow"], new Unit(25)).
				Style("width:100%;height:100%;pixel-correction:-0.14#sh;z-index:-10;").SetOuter(true).AppendTo(windowBack) as Border;

			if (needCloseButton)
			{
				closeButton = new TexturedRect().SetSprite(atlas["notification.close"], SpriteSetMode.textureAndSize).Style("right:-0.0263sh;top:-0.0263sh;z-index:30;").
					SetOuter(LanteTra.UI.GUI.active.rootNode).OnTap((pSender, pEvent) => Close()).AppendTo(_container) as TexturedRect;
			}

			if (text != null)
			{
				textLabel = new Label(new Unit(0.04f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.middle).SetText(text).
					SetColorFilling(Color.white, Font.FontColorFilling.solid).
					Style("width:0.54sh;height:0.1315sh;color:#fff;top:0.12sh;center:0.0sh;").AppendTo(_container) as Label;
			}


			AppendToRoot();

			OnTap(Element.BlockPropagation);
			OnFingerDown(Element.BlockPropagation);

			activeEnvironment = LanteTra.Environment.current;
			// Escape closes the popup only if it was built with a close button; otherwise the
			// handler just returns false.
			activeEnvironment.PushEscapeAction(
				delegate
				{
					if (needCloseButton) Close();
					return false;
				}
				);

			Debug.Log("Open popup " + this);
			currentWindow = this;
		}

		public event System.Action onClosed;

		/// <summary>
		/// This needs the popup to have been built with non-null text; otherwise textLabel is null.
		/// </summary>
		protected void SetLabelText(string text)
		{
			textLabel.SetText(text);
		}

		protected void SetTitleText(string text)
		{
			headerLabel.SetText(text);
		}

		protected void SetTitleEmbed(Action<LanteTra.UI.Font.TextEmbed> onEmbed)
		{
			headerLabel.SetEmbedProcess(onEmbed);
		}

		protected void SetIcon(LanteTra.UI.AtlasSprite sprite)
		{
		}


		public virtual void Close()
		{
			this.Remove();
		}

		public override void Remove()
		{
			// The removed check makes any later call return at once, so the escape action is
			// popped and onClosed is raised only once.
			if (this.removed) return;
			base.Remove();
			activeEnvironment.PopEscapeAction();

			if (onClosed != null) onClosed();

			if (currentWindow == this) currentWindow = null;

			// Only one queued action runs per removal. If that action opens another popup, closing
			// that popup starts the next action.
			if (popupQueue != null && popupQueue.Count > 0)
			{
				popupQueue.Dequeue()();
			}
		}

		private static Queue<Action> popupQueue;

		/// <summary>
		/// Runs the action at once when no popup is current, and otherwise defers it. For example,
		/// with a window open, actions A and B are queued; closing the window runs A, and B waits
		/// for the next removal.
		/// </summary>
		public static void CheckOverlay(Action action)
		{
			if (popupQueue == null) popupQueue = new Queue<Action>();

			if (currentWindow != null) popupQueue.Enqueue(action);
			else action();
		}
	}
}

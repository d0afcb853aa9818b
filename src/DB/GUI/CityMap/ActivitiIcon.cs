/*
 * Base class for a tappable map icon that tilts in perspective toward a held finger and can pulse
 * a highlight overlay. A finger-down stores the touch, subscribes to its moves and recomputes a
 * tilt target on each one. Update eases a 0–1 progress toward that target while the finger is over
 * the icon, and eases it back to the flat pose after the finger leaves. Releasing inside the icon
 * runs TapAction, which subclasses extend after calling the base.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Activty;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;

namespace DB.GUI.CityMap
{
	public class ActivitiIcon : Rect
	{
		public Activity activity;
		/// <summary>
		/// When true, Update skips the finger tilt and the highlight pulse entirely.
		/// </summary>
		protected bool blockStandartBehavior;
		/// <summary>
		/// Blend factor from 0 (flat) to 1 (full tilt toward currentPerspective).
		/// </summary>
		float perapectiveProgress = 0;
		PerspectiveParams currentPerspective;
		FingerTouchState fingerTouch;
		bool fingerOver = false;
		bool needUpdatePersp;
		public Vector2 iconPerspectiveSenterOffset;
		public Vector2 iconPerspectiveAnglesKoef;

		public ActivitiIcon(Activity activity)
		{
			this.activity = activity;

			OnFingerDown(FingerDown)
				.OnFingerOver(FingerOver)
				.OnFingerOut(FingerOut);
		}

		public virtual void Enable()
		{
		}

		public virtual void Disable()
		{
		}

		public virtual void SetIconAlpha(float alpha)
		{
		}

		public virtual void TapAction()
		{
			Helpers.PlayClickSound(SoundActionID.tap_common);

			if (isHighlighting)
			{
				isHighlighting = false;
				highlightingRect.Remove();
				highlightingRect = null;
			}
		}

		/// <summary>
		/// The tilt is computed at once so the first frame already has a target. The release
		/// handler taps only if the icon still exists and the finger ends inside it.
		/// </summary>
		void FingerDown(Element s, Event e)
		{
			var finger = e.addParams as FingerTouchState;

			fingerTouch = finger;
			finger.onUpdate += finger_onUpdate;
			fingerOver = true;

			finger_onUpdate(finger);

			finger.onEnded += (f) =>
			{
				if (!removed && TestPoint(f.position))
				{
					TapAction();
				}
			};
		}

		void FingerOver(Element s, Event e)
		{
			var finger = e.addParams as FingerTouchState;

			if (fingerTouch != finger)
			{
				return;
			}

			fingerOver = true;
		}

		/// <summary>
		/// needUpdatePersp lets Update ease the tilt back and reset it to identity once the
		/// progress reaches zero.
		/// </summary>
		void FingerOut(Element s, Event e)
		{
			fingerOver = false;
			needUpdatePersp = true;
		}

		private void finger_onUpdate(FingerTouchState finger)
		{
			if (fingerOver)
			{
				Vector2 activityOrigin = v2Position;
				activityOrigin.x += v2Size.x * iconPerspectiveSenterOffset.x;
				activityOrigin.y += v2Size.y * iconPerspectiveSenterOffset.y;

				// The vertical offset is clamped to between 0.1 and 0.2 screen heights below the
				// pivot. With screenHeight 1000 and delta.y 50, delta.y becomes -100; for an icon
				// 293 wide with koef.x 0.2, the x tilt is then 100/293*0.2 ≈ 0.068.
				Vector2 delta = finger.position - activityOrigin;
				if (delta.y > -LanteTra.UI.GUI.screenHeight * 0.1f)
				{
					delta.y = -LanteTra.UI.GUI.screenHeight * 0.1f;
				}
				else if (delta.y < -LanteTra.UI.GUI.screenHeight * 0.2f)
				{
					delta.y = -LanteTra.UI.GUI.screenHeight * 0.2f;
				}

				float koef = 1f / v2Size.x;
				var persp = new Vector2(-delta.y * koef * iconPerspectiveAnglesKoef.x, -delta.x * koef * iconPerspectiveAnglesKoef.y);
				currentPerspective = new PerspectiveParams(activityOrigin, persp);
			}
		}

		protected Element highlightingRect;
		bool isHighlighting;
		float highlightProgress = 0;
		public virtual void SetHighlightMark()
		{
			isHighlighting = true;
		}

		public override void Update()
		{
			base.Update();

			if (blockStandartBehavior)
			{
				return;
			}

			if (fingerOver)
			{
				// At 10 per second the tilt reaches full strength, or relaxes, in about 0.1 s.
				perapectiveProgress += Time.deltaTime * 10;
				if (perapectiveProgress > 1f)
				{
					perapectiveProgress = 1f;
				}
			}
			else
			{
				if (needUpdatePersp)
				{
					perapectiveProgress -= Time.deltaTime * 10;
					if (perapectiveProgress < 0)
					{
						perapectiveProgress = 0;
						needUpdatePersp = false;
						SetPerspectiveRotation(PerspectiveParams.identity);
					}
				}
			}

			if (perapectiveProgress > 0)
			{
				SetPerspectiveRotation(currentPerspective * perapectiveProgress);
			}

			if (isHighlighting)
			{
				highlightProgress += Time.deltaTime * 3f;
				// Alpha swings between 0.2 and 1.0 with a period of about 2.1 s.
				highlightingRect.color = new Color(1, 1, 1, 0.6f + Mathf.Sin(highlightProgress) * 0.4f);
			}
		}
	}
}

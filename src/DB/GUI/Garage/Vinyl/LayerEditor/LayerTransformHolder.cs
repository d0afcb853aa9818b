/*
 * Drives one vinyl layer from finger gestures on a full-size overlay: one finger moves it, two
 * fingers rotate and scale it. Finger down and finger end update a list of active touches, and
 * UpdateTransformTool picks the mode from its size. On entering a one- or two-finger mode, the
 * layer's position, rotation and size are recorded along with the finger reference, and Update
 * applies the change from that reference every frame. SetTargetLayer must run before any touch,
 * because Update reads the layer and its viewport.
 */
using System.Collections.Generic;
using UnityEngine;
using DB.Cars.Aero;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	public class LayerTransformHolder : LanteTra.UI.Rect
	{
		enum ControlState
		{
			none,
			single_touch,
			dual_touch,
			multy_touch
		}

		/// <summary>
		/// Shared by every instance, and reset to proportional and continued each time one is
		/// constructed.
		/// </summary>
		public static ScaleMethod scaleMode;
		public static RotationMethod rotationMode;

		ControlState currentControlState;
		Layer targetLayer;

		List<FingerTouchState> touchs;
		float screenHeight;
		int fingerCount;

		// single touch
		Vector2 layerStartPosition;

		// dual touch
		Vector2 layerStartScale;
		float layerRotation;
		Vector2 lastFingerPosition;
		Vector2 lastFingerAxis;
		float lastAxisLength;

		Viewport viewport;

		public LayerTransformHolder(Element parent)
		{
			Style("width:100%;height:100%;").AppendTo(parent);

			this.OnFingerDown(FingerDown);

			touchs = new List<FingerTouchState>();
			screenHeight = LanteTra.UI.GUI.screenHeight;

			scaleMode = ScaleMethod.proportional;
			rotationMode = RotationMethod.continued;
		}

		void FingerDown(Element sender, LanteTra.UI.Event evnt)
		{
			fingerCount++;
			FingerTouchState state = evnt.touchState;
			touchs.Add(state);

			UpdateTransformTool();

			// Each touch gets its own end handler, so lifting one finger removes exactly that
			// state. Dropping from two fingers to one re-locks on the remaining finger, so the
			// layer keeps its current values instead of jumping.
			state.onEnded += (f) =>
			{
				fingerCount--;
				touchs.Remove(f);

				UpdateTransformTool();
			};
		}

		void UpdateTransformTool()
		{
			// calc required state
			ControlState cs = ControlState.multy_touch;

			int tc = touchs.Count;
			if (tc == 0) cs = ControlState.none;
			else if (tc == 1) cs = ControlState.single_touch;
			else if (tc == 2) cs = ControlState.dual_touch;

			if (cs != currentControlState)
			{
				currentControlState = cs;

				if (currentControlState == ControlState.single_touch) LockSingleTouch();
				else if (currentControlState == ControlState.dual_touch) LockDoubleTouch();
			}
		}

		void LockStartParams()
		{
			layerStartPosition = targetLayer.position;
			layerRotation = targetLayer.rotation;
			
			layerStartScale = targetLayer.size;
		}

		void LockSingleTouch()
		{
			FingerTouchState finger = touchs[0];
			this.lastFingerPosition = finger.position;

			LockStartParams();
		}

		void LockDoubleTouch()
		{
			FingerTouchState finger1 = touchs[0];
			FingerTouchState finger2 = touchs[1];

			lastFingerAxis = finger2.position - finger1.position;
			lastAxisLength = lastFingerAxis.magnitude;
			lastFingerAxis /= lastAxisLength;
			lastFingerPosition = (finger1.position + finger2.position) * 0.5f;

			LockStartParams();
		}

		public override void Update()
		{
			base.Update();

			switch(currentControlState)
			{
				case ControlState.single_touch:
					FingerTouchState finger = touchs[0];

					// The offset runs from the locked start point, not from the last frame. For
					// example, a 72 px drag on a 720 px screen adds 0.1, times the viewport's
					// projection axis on that side.
					Vector2 fingerDelta = finger.position - lastFingerPosition;
					fingerDelta /= screenHeight;
					fingerDelta.x *= viewport.projectionAxis.x;
					fingerDelta.y *= viewport.projectionAxis.y;
					targetLayer.SetPosition(layerStartPosition + fingerDelta);
					targetLayer.owner.ComplitedBuild();

					break;
				case ControlState.dual_touch:
					FingerTouchState finger1 = touchs[0];
					FingerTouchState finger2 = touchs[1];

					Vector2 axis = finger2.position - finger1.position;
					float currentLength = axis.magnitude;
					axis /= currentLength;

					float dotResult = Vector2.Dot(axis, lastFingerAxis);
					// Acos alone only gives 0..π, so the cross-product sign below picks the turn
					// direction. A dot product pushed just outside -1..1 by rounding makes Acos
					// return NaN, which the check before SetRotation skips.
					float angle = Mathf.Acos(dotResult);

					float cross = axis.x * lastFingerAxis.y - axis.y * lastFingerAxis.x;
					if (cross < 0) angle = -angle;

					float newRotation = layerRotation + angle;

					if(rotationMode == RotationMethod.discret)
					{
						// For positive values this rounds to the nearest step: 0.5 / 0.2617 =
						// 1.91, plus 0.5 is 2.41, which truncates to 2, giving 0.5234.
						int rotationPeaces = (int)(newRotation / 0.2617f + 0.5f);
						newRotation = rotationPeaces * 0.2617f;
					}

					// Fingers 200 px apart at lock and 300 px now give 1.5, so a layer 0.4 wide
					// becomes 0.6 in proportional or horizontal mode. NaN fails both clamp
					// comparisons below, so it is tested separately.
					float scaleFactor = currentLength / lastAxisLength;

					Vector2 newScale = layerStartScale;
					if(scaleMode == ScaleMethod.proportional || scaleMode == ScaleMethod.horizontal) newScale.x *= scaleFactor;
					if(scaleMode == ScaleMethod.proportional || scaleMode == ScaleMethod.vertical) newScale.y *= scaleFactor;

					if (newScale.x < 0.03f) newScale.x = 0.03f;
					if (newScale.x > 5f) newScale.x = 5f;
					if (newScale.y < 0.03f) newScale.y = 0.03f;
					if (newScale.y > 5f) newScale.y = 5f;
					
					if(!float.IsNaN(newScale.x + newScale.y) && scaleMode != ScaleMethod.locked) targetLayer.SetSize(newScale);
					if (!float.IsNaN(angle) && rotationMode != RotationMethod.locked) targetLayer.SetRotation(newRotation);
					targetLayer.owner.ComplitedBuild();
					break;
			}
		}

		public void SetTargetLayer(Layer layer)
		{
			targetLayer = layer;
			viewport = Aerography.GetSideViewport(layer.side);
		}
    }
}

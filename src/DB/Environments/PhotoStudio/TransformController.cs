/*
 * Turns raw finger touches into gestures on a full-screen layer. Every finger that goes down is
 * added to a list until it ends. The finger count sets the control state, and reference positions
 * are captured each time that state changes. Every frame, Update compares current touches with
 * those references. One finger gives translate events in screen-height units. Two fingers give
 * rotate events in radians and scale events as length ratios, each only beyond a small threshold.
 */
using System;
using System.Collections.Generic;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace DB.Environments.PhotoStudio
{
    public class TransformController : Rect
    {
        public event Action<ControlState> onControllStateChanged;

        private ControlState currentControlState;

        public Vector2 lastFingerPosition { get; private set; }
        public Vector2 lastFingerAxis { get; private set; }
        public float lastAxisLength { get; private set; }

        private List<FingerTouchState> touchs;
        /// <summary>
        /// Screen height is read once, at construction.
        /// </summary>
        private float screenHeight;
        private int fingerCount;

        public TransformController(Element parent)
        {
            Style("width:100%;height:100%;z-index:5;").
                SetName("TransformController").
                AppendTo(parent);
            OnFingerDown(FingerDown);

            touchs = new List<FingerTouchState>();
            screenHeight = LanteTra.UI.GUI.screenHeight;

        }

        /// <summary>
        /// Each touch registers its own end handler, so the list and the counter stay in step as
        /// fingers lift in any order.
        /// </summary>
        private void FingerDown(Element sender, Event evnt)
        {
            fingerCount++;
            FingerTouchState touch = evnt.touchState;
            touchs.Add(touch);
            UpdateTransformTool();

            touch.onEnded += (f) => {
                fingerCount--;
                touchs.Remove(f);
                UpdateTransformTool();
            };
        }

        private void UpdateTransformTool()
        {
            // Three or more fingers fall through to multy_touch, which Update ignores.
            ControlState newState = ControlState.multy_touch;
            int tCount = touchs.Count;
            if (tCount == 0)
            {
                newState = ControlState.none;
            }
            else if (tCount == 1)
            {
                newState = ControlState.single_touch;
            }
            else if (tCount == 2)
            {
                newState = ControlState.dual_touch;
            }

            // References are taken only on a state change. Going from two fingers to one re-locks
            // on the remaining finger, so the first translate does not jump by the gap between the
            // fingers.
            if(newState != currentControlState)
            {
                currentControlState = newState;
                if (currentControlState == ControlState.single_touch) 
                {
                    LockSingleTouch();
                }
                else if (currentControlState == ControlState.dual_touch)
                {                    
                    LockDoubleTouch();
                }
                // The event fires after the lock, so listeners such as SceneStudio can read
                // lastFingerPosition.
                onControllStateChanged?.Invoke(currentControlState);
            }
        }

        private void LockSingleTouch()
        {
            FingerTouchState touch1 = touchs[0];
            lastFingerPosition = touch1.position;
        }

        private void LockDoubleTouch()
        {
            FingerTouchState touch1 = touchs[0];
            FingerTouchState touch2 = touchs[1];

            // The axis is normalised and its length kept as the reference for scale ratios. The
            // midpoint becomes lastFingerPosition.
            lastFingerAxis = touch2.position - touch1.position;
            lastAxisLength = lastFingerAxis.magnitude;
            lastFingerAxis /= lastAxisLength;
            lastFingerPosition = (touch1.position + touch2.position) * 0.5f;
        }

        public override void Update()
        {
            base.Update();

            switch(currentControlState)
            {
                case ControlState.single_touch:
                    FingerTouchState touch = touchs[0];

                    // The movement since the last emitted position is divided by screen height.
                    // For example, 54 px on a 1080 px screen gives 0.05. A frame with no movement
                    // emits nothing.
                    Vector2 translation = touch.position - lastFingerPosition;
                    if (translation.x == 0 && translation.y == 0)
                        break;

                    lastFingerPosition = touch.position;                                       
                    translation /= screenHeight;
                    onTranslate?.Invoke(translation);
                    break;

                case ControlState.dual_touch:
                    FingerTouchState touch1 = touchs[0];
                    FingerTouchState touch2 = touchs[1];

                    Vector2 currentFingerAxis = touch2.position - touch1.position;
                    float currentLength = currentFingerAxis.magnitude;
                    currentFingerAxis /= currentLength;

                    // Acos of the dot product of the two unit axes gives an unsigned angle in
                    // radians. The 2D cross product below gives it a direction.
                    float angle = Mathf.Acos(Vector2.Dot(currentFingerAxis, lastFingerAxis));
                    // find sign of angle
                    float sign = (currentFingerAxis.x * lastFingerAxis.y - currentFingerAxis.y * lastFingerAxis.x);
                    if (sign < 0)
                        angle = -angle;

                    // Only turns beyond 0.05 rad are reported. The reference axis updates only
                    // then, so a slow twist builds up until it crosses the threshold.
                    if (angle < -0.05f || angle > 0.05f)
                    {
                        lastFingerAxis = currentFingerAxis;
                        onRotate?.Invoke(angle);
                    }

                    // The scale is relative to the last reported length. For example, a change
                    // from 200 px to 210 px gives 1.05, which is emitted, and 210 becomes the new
                    // reference. Changes within ±2% are held back.
                    float roughtScale = currentLength / lastAxisLength;
                    
                    if(roughtScale < 0.98f || roughtScale > 1.02f)
                    {
                        lastAxisLength = currentLength;
                        onScale?.Invoke(roughtScale);
                    }                    
                    break;
            }
        }

        public event Action<Vector3> onTranslate;
        public event Action<float> onRotate;
        public event Action<float> onScale;

        public enum ControlState
        {
            none,
            single_touch,
            dual_touch,
            multy_touch
        }
    }
}

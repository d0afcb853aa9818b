/*
 * Drives the race camera by blending camera states into one pose each frame. Update first measures
 * the car's speed and a smoothed acceleration, which the states read back through currentVelocity
 * and currentAcceleration. The camera starts in StartingFallow. It blends into StandartFallow over
 * a timed curve after a gear switch ends on gear 2, or on SwitchToFollow, and it jumps straight to
 * FinishFallow on SwitchToFinish. Additional states such as Vibration and NitroEffect add their
 * values on top of the blended pose before the result goes to the camera's position, rotation and
 * field of view.
 */
using System.Collections.Generic;
using DB.Physic.Car;
using DB.Race.Drag;
using LanteTra;
using LanteTra.Tools.Math;
using LanteTra.Tools.Unity;
using LanteTra.Tools.Utils;
using LanteTra.Tweens;
using LanteTra.Tweens.Curves;
using LanteTra.UI;
using UnityEngine;
using f = UnityEngine.Mathf;
using v = UnityEngine.Vector3;
using q = UnityEngine.Quaternion;

namespace DB.GUI.Cameras
{
    public class CarFallow : CameraController
    {
        #region Static and Const

        /// <summary>
        /// Holds the instance constructed most recently.
        /// </summary>
        public static CarFallow current = null;

        #endregion

        #region Private fields

        private DB.Race.Drag.Drag_Base race;

        private CarPhysic carPhysic;

        /// <summary>
        /// Текущая скорости машины
        /// </summary>
        public float currentVelocity;

        /// <summary>
        /// Ускорение машины
        /// </summary>
        public float currentAcceleration;

        /// <summary>
        /// Прошлая скорость машины
        /// </summary>
        private float pastVelocity;

        /// <summary>
        /// Ring buffer of acceleration samples; currentAccelSample is the next slot to write.
        /// </summary>
        private float[] acceleration;

        private int currentAccelSample = 0;

        /// <summary>
        /// At one sample per tick of just over 0.03 s, 45 samples cover roughly 1.35 s of driving.
        /// </summary>
        private const int samplesCount = 45;

        private float accelDelay;

        /// <summary>
        /// True from a gear switch's start to its end; while set, every sample tick shrinks the
        /// whole buffer.
        /// </summary>
        private bool fadeAccel = false;

        /// <summary>
        /// Состояния камеры
        /// </summary>
        private StandartFallow fallowState;

        /// <summary>
        /// Offset states whose values are summed onto the main pose; they are dropped once expired.
        /// </summary>
        private List<FallowState> additionStates;

        /// <summary>
        /// Текущее состояние
        /// </summary>
        private FallowState currentState;

        //Целевое состяоние
        private FallowState targetState;

        /// <summary>
        /// Начат ли переход от одного состояния к другому
        /// </summary>
        private bool transitionInProgress;

        private float transitionProgress;

        /// <summary>
        /// Длительность перехода
        /// </summary>
        private float transitionLength;

        /// <summary>
        /// When null, the blend between states is linear in time.
        /// </summary>
        private AnimationCurve transitionCurve; 



        #endregion

        public readonly Physic.World world;

        private bool nitroEnabled;
        
        #region Static methods and constructor

        static CarFallow()
        {
        }

        #endregion

        #region Constructor

        private float accelKoef = 1f;

        public CarFallow(Drag_Base race, CarPhysic carPhysic)
        {
            this.race = race;
            this.carPhysic = carPhysic;
            this.fallowState = new StandartFallow(race, carPhysic, this);

            acceleration = new float[samplesCount];

            carPhysic.gearBox.onSwitchStart += gbx =>
            {
                fadeAccel = true;
            };
            // This handler is subscribed before SwitchEnding, so it runs first when a switch ends.
            carPhysic.gearBox.onSwitchEnd += gbx =>
            {
                fadeAccel = false;
            };


            additionStates = new List<FallowState>(10);

            //добавляем состояние с вибрацией
            additionStates.Add(new Vibration(race, carPhysic, this));

            //добавляем состояние с нитро
            additionStates.Add(new NitroEffect(race, carPhysic, this));


            //Задаем начальное состояние
            currentState = new StartingFallow(race, carPhysic, this);

            carPhysic.gearBox.onSwitchEnd += SwitchEnding;
            carPhysic.engine.onNitroStatusChange += NitroStateChanged;

            world = race.world;
            current = this;
        }

        private void NitroStateChanged(bool nitroState)
        {
            nitroEnabled = nitroState;
        }

        private void SwitchEnding(GearBox gbx)
        {
            //Переходим в стандартное состояние камеры ТОЛЬКО если на второй передаче
            if (gbx.gearIndex == 2)
                new Timer(0.5f, () =>
                {
                    TransitTo(fallowState, 2.2f, CurvesPrefab.smoothInertial);
                    if (currentState is StartingFallow)
                        ((StartingFallow) currentState).FadeOut();

                }, "CarFallow.SwitchEnding");
            
        }

        public void SwitchToFollow()
        {
            TransitTo(fallowState, 2.2f, CurvesPrefab.smoothInertial);
            if (currentState is StartingFallow)
                ((StartingFallow)currentState).FadeOut();
        }

        public void SwitchToFinish()
        {
            // There is no blend here: the finish state replaces the current one at once, and
            // clearing the offset states stops shake and nitro widening together.
            currentState = new FinishFallow(race, carPhysic, this);
            additionStates.Clear();
        }


        #endregion

        #region Private methods

        /// <summary>
        /// Принимает новое состяоние
        /// </summary>
        private void TransitTo(FallowState state, float time, AnimationCurve transitionCurve = null)
        {
            // A call during another transition retargets it and restarts progress at 0; the blend
            // still starts from currentState, not from the in-between pose.
            targetState = state;
            transitionInProgress = true;
            transitionLength = time;
            transitionProgress = 0;
            this.transitionCurve = transitionCurve;
        }

        #endregion

        #region Unity callbacks

        public override void Update()
        {
            base.Update();
            var deltaTime = world.deltaTime;


            //locals
            var _position = v.zero;
            Vector3 _target = v.zero;
            var _fow = 45f;
            var _roll = 0f;
            var _pitch = 0f;
            /*Расчитываем ускорение*/
            var velocity = carPhysic.velocity.magnitude;
            currentVelocity = velocity;
            // Raw acceleration comes from the frame-to-frame change in speed.
            var a = (velocity - pastVelocity)/Time.deltaTime;
            pastVelocity = velocity;

            accelDelay += deltaTime;
            // A sample is stored about every 0.03 s rather than every frame, so the averaging
            // window depends on time, not frame rate; frames in between are not stored.
            if (accelDelay > 0.03)
            {
                accelDelay = 0f;

                // While nitro is on, each stored sample is 1.5 times the measured value.
                if (nitroEnabled)
                    a *= 1.5f;
                acceleration[currentAccelSample] = a;
                currentAccelSample++;

                if (currentAccelSample >= samplesCount) currentAccelSample = 0;

                if (fadeAccel)
                {
                    for (int i = 0; i < samplesCount; i++)
                    {
                        // Each tick multiplies every sample by 0.9, so after ten ticks the old
                        // samples keep about 0.35 of their value.
                        acceleration[i] *=.9f;
                    }
                }
            }

            // The average always divides by 45, so slots not yet written count as zeros during the
            // first window.
            a = 0.0f;
            for (int i = 0; i < samplesCount; i++)
                a += acceleration[i];
            a /= samplesCount;

            currentAcceleration = a * accelKoef;

            /*Обновляем состояния*/

            currentState.Update(deltaTime);
            // currentState is updated on every frame, and targetState only while a transition
            // runs.
            if (transitionInProgress)
            {
                transitionProgress += deltaTime;
                // For example, with a length of 2.2 s, after 1.1 s the linear progress is 0.5,
                // which the curve then reshapes.
                float progress = transitionProgress/transitionLength;

                targetState.Update(deltaTime);

                // Progress is clamped before the curve is evaluated, so the curve is only read
                // within 0 to 1.
                if (progress >= 1.0f)
                {
                    progress = 1.0f;
                    transitionInProgress = false;
                }

                if (transitionCurve != null)
                {
                    progress = transitionCurve.Evaluate(progress);
                }

                _position = v.Lerp(currentState.position, targetState.position, progress);
                _target = v.Lerp(currentState.target, targetState.target, progress);
                _fow = f.Lerp(currentState.fow, targetState.fow, progress);
                _roll = f.Lerp(currentState.roll, targetState.roll, progress);
                _pitch = f.Lerp(currentState.pitch, targetState.pitch, progress);

                // The swap comes after the last blended frame, so from the next frame on the
                // target state is used alone.
                if (!transitionInProgress)
                {
                    currentState = targetState;
                }
            }
            else
            {
                _position = currentState.position;
                _target = currentState.target;
                _fow = currentState.fow;
                _roll = currentState.roll;
                _pitch = currentState.pitch;
            }

            //обновим доп состояния
            for (int i = 0; i < additionStates.Count; i++)
            {
                var state = additionStates[i];
                state.Update(deltaTime);

                _position += state.position;
                _target += state.target;
                _fow += state.fow;
                _roll += state.roll;
                _pitch += state.pitch;

                // Stepping i back after RemoveAt keeps the state that moved into this slot from
                // being skipped.
                if (state.expired)
                {
                    additionStates.RemoveAt(i);
                    i--;
                }

            }

            camera.position = _position;
            // In this product the look rotation is applied first and the pitch and roll from Euler
            // are applied on top of it, about world axes.
            camera.rotation = q.Euler(_pitch, 0, _roll)*q.LookRotation(_target - _position, v.up);

            fov = _fow;

        }

        #endregion
    }
}

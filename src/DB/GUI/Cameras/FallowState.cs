// using LanteTra.Particles.Modifers; (no such namespace in this version)
using LanteTra.Tools.Unity.Extentions;
using LanteTra.Tools.Utils;
using LanteTra.Tweens;
using LanteTra.Tweens.Curves;
using LanteTra.UI;
using UnityEngine;
using v = UnityEngine.Vector3;
using q = UnityEngine.Quaternion;
using uc = LanteTra.Tools.Unity.Common;

namespace DB.GUI.Cameras
{
    /// <summary>
    /// Base for camera states. Each Update fills position, target, fow, roll and pitch. CarFallow
    /// treats a main state's values as an absolute pose and an additional state's values as offsets
    /// to add, so anything an offset state leaves at zero has no effect.
    /// </summary>
    public abstract class FallowState
    {
        public v position;
        public v target;
        public float fow;
        public float roll;
        public float pitch;

        public readonly DB.Race.Race race;
        public readonly Physic.Car.CarPhysic carPhysic;
        public readonly CarFallow controller;

        private bool _expired;
        public FallowState(DB.Race.Drag.Drag_Base race, Physic.Car.CarPhysic carPhysic,CarFallow controller)
        {
            this.race = race;
            this.carPhysic = carPhysic;
            this.controller = controller;
        }

        /// <summary>
        /// CarFallow reads this to remove an additional state from its list.
        /// </summary>
        public bool expired { get { return _expired; }}

        public virtual void Update(float dT)
        {

        }

        public virtual void Expire()
        {

        }
    }

    /// <summary>
    /// Стандартный стайл камеры
    /// </summary>
    public class StandartFallow : FallowState
    {
        #region Static and Const

        /// <summary>
        /// Curves keyed by speed or by the controller's smoothed acceleration; Update evaluates
        /// them every frame.
        /// </summary>
        private static AnimationCurve
           fov_Velocity = uc.CurveDeserealize("0:60:0:0;80:70:0:0"),

           offset_Y_byVelocity = uc.CurveDeserealize("0:0.85:0.002408903:0.002408903;79.5:0.92:0.0001663054:0.0001663054"),

           offset_Z_byVelocity = uc.CurveDeserealize("0:4.017655:0.04707255:0.04707255;80:5.5:0:0"),

           offset_Z_byAccel = uc.CurveDeserealize("0:0:0.0519697:0.0519697;10:0.5:0.03742603:0.03742603"),

           target_Y_byVelocity = uc.CurveDeserealize("0:-0.2:0.02143968:0.02143968;60:0.3:0.00216049:0.00216049"),

           target_Y_byAccel = uc.CurveDeserealize("0:0:0.05543943:0.05543943;10:0.35:0.005352256:0.005352256"),

           fow_bySpeed = uc.CurveDeserealize("0:60:0.1441942:0.1441942;90:65:0.01027866:0.01027866"),

           fow_byAccel = uc.CurveDeserealize("0:0:0.4006309:0.4006309;10:2:0.05100437:0.05100437");

        #endregion

        #region Constructor

        public StandartFallow(DB.Race.Drag.Drag_Base race, Physic.Car.CarPhysic carPhysic, CarFallow controller)
            : base(race, carPhysic, controller)
        {

        }

        #endregion

        #region Virtual methods

        public override void Update(float dT)
        {
            base.Update(dT);

            //locals
            float velocity = controller.currentVelocity;
            // The acceleration is scaled up with speed by 1 + v/36, so it is ×1.5 at 18 and ×3 at
            // 72.
            float acceleration = controller.currentAcceleration*(1 + velocity/36);


            Vector3 r_position = Vector3.zero;
            r_position.y = offset_Y_byVelocity.Evaluate(velocity);
            // The negative Z puts the camera behind the car along world Z, and stronger
            // acceleration pulls it further back; these offsets are not rotated with the car.
            r_position.z = -offset_Z_byVelocity.Evaluate(velocity)
                                    - offset_Z_byAccel.Evaluate(acceleration);

            Vector3 wheelsCenterPosition = carPhysic.position;
            position = wheelsCenterPosition + r_position;

            // The target is the car position raised by a speed term plus an acceleration term.
            target = carPhysic.position;
            target.y += target_Y_byVelocity.Evaluate(velocity) + target_Y_byAccel.Evaluate(acceleration);

            // The field of view is the sum of a speed curve and an acceleration curve.
            fow = fow_bySpeed.Evaluate(velocity) + fow_byAccel.Evaluate(acceleration);
        }
      
        #endregion
    }

    /// <summary>
    /// Состояние, когда сцена началась
    /// </summary>
    public class StartingFallow : FallowState
    {
        #region Static and Const

        private static AnimationCurve
            //Сдаиг по оси Z
                offset_Z_byAccel = uc.CurveDeserealize("0:0:0.2029283:0.2029283;9.95:0.9877992:0.0003750883:0.0003750883"),

            //ФОВ
                fov_byAccel = uc.CurveDeserealize("0:60:2.230751:2.230751;10:70:0.05100437:0.05100437");

        #endregion

        #region Private fields

        /// <summary>
        /// Середина передней оси, центр колес
        /// </summary>
        private float wheelOffset;

        /// <summary>
        /// Начальный сдвиг камеры
        /// </summary>
        private v startCameraOffset;

        /// <summary>
        /// Призахлопывании двери
        /// </summary>
        private bool fadeOut;

        /// <summary>
        /// Смещение по оси Z. Применяется при обнулении
        /// </summary>
        private float fadeoffset;

        #endregion

        #region Constructors

        public StartingFallow(DB.Race.Drag.Drag_Base race, Physic.Car.CarPhysic carPhysic, CarFallow controller)
            : base(race, carPhysic, controller)
        {
            // Only the X of suspension 2's base point is kept; it is used below as a Z offset.
            wheelOffset = carPhysic.suspensionPhysic[2].basePoint.x;

            // The member with index 0 gets smaller X and Y offsets than any other member.
            if (race.playerControllMember.index == 0)
                startCameraOffset = new v(2.98f, 1.7f, wheelOffset-1.35f);
            else
                startCameraOffset = new v(6.98f, 2.9f, wheelOffset + 2.1f);
        }

        #endregion

        public void FadeOut()
        {
            fadeOut = true;
        }

        #region Virtual methods

        public override void Update(float dT)
        {
            base.Update(dT);

            //locals
            float velocity = controller.currentVelocity;
            float acceleration = controller.currentAcceleration;
           
            //расчитываем сдвиг по оси Z
            var z_offiset = offset_Z_byAccel.Evaluate(acceleration);

            v wheelsCenterPosition = carPhysic.position;
            // Y is an absolute height, not relative to the car, while X and Z follow the car;
            // stronger acceleration moves the camera back along Z.
            position = new v(wheelsCenterPosition.x + startCameraOffset.x, startCameraOffset.y
                , wheelsCenterPosition.z + startCameraOffset.z - z_offiset);

            //состояние стартового расположения камеры

            //смотрим в место сдвинутое на половину траектории торможения
            target = new v(wheelsCenterPosition.x, 0.55f, 
                                    wheelsCenterPosition.z + wheelOffset - z_offiset*0.75f);

            // The target set above sits at a fixed height of 0.55 and moves back by three quarters
            // of the camera's Z shift.
            fow = fov_byAccel.Evaluate(acceleration);

            // fadeoffset grows by 2 per second and nothing resets it, so the camera slides back
            // linearly: 1 unit after 0.5 s and 2 units after 1 s.
            if (fadeOut)
            {
                fadeoffset += dT*2;
                position.z -= fadeoffset;
            }
            
        }

      
        #endregion
    }

    /// <summary>
    /// Состояние, когда сцена закончилась
    /// </summary>
    public class FinishFallow : FallowState
    {
        #region Private fields

        /// <summary>
        /// Середина передней оси, центр колес
        /// </summary>
        private Vector3 wheelOffset;
        /// <summary>
        /// Полоение камеры
        /// </summary>
        private Vector3 cameraPosition;
        /// <summary>
        /// Максимально допустимое расстояние до цели камеры
        /// </summary>
        private float maxFallowDistance;

        #endregion

        #region Constructors

        /// <summary>
        /// Everything here is computed once, so the camera stays at one spot for the whole finish.
        /// </summary>
        public FinishFallow(DB.Race.Drag.Drag_Base race, Physic.Car.CarPhysic carPhysic, CarFallow controller)
            : base(race, carPhysic, controller)
        {
            wheelOffset = carPhysic.suspensionPhysic[2].basePoint;
            // Y is zeroed so the target stays level with the car's position.
            wheelOffset.y = 0f;
            //расстояние трехточки
            var pnt = race.raceMap.GetPathPoint(0, race.raceDistance);

            if (race.playerControllMember.index == 0)
            {
                // For the member with index 0 the target sits 3 units further back and may follow
                // 10 units past the race distance instead of 5.
                wheelOffset.z -= 3f;
                maxFallowDistance = race.raceDistance + 10f;
            }
            else
            {
                maxFallowDistance = race.raceDistance + 5f;
            }

            // The camera is placed 3 along X and 2 above the path point that GetPathPoint returns
            // for the race distance.
            cameraPosition = pnt.position + new Vector3(3f, 2f, 0f);
        }

        #endregion  

        #region Virtual methods

        public override void Update(float dT)
        {
            base.Update(dT);
            fow = 60f;
            target = carPhysic.position + wheelOffset;
            position = cameraPosition;

            // Clamping Z makes the camera stop turning once the car passes the limit, while the
            // car drives on out of view.
            if (target.z > maxFallowDistance)
                target.z = maxFallowDistance;
        }

        #endregion
    }

    public class NitroEffect : FallowState
    {
        private TexturedRect nitroGlow;
        private bool nitroEnabled;
        /// <summary>
        /// Ramps between 0 and 1 and drives both the field-of-view offset and the glow alpha.
        /// </summary>
        private float nitroProgress = 0f; //0 - не работает, +1 - работает
        public NitroEffect(DB.Race.Drag.Drag_Base race, Physic.Car.CarPhysic carPhysic, CarFallow controller)
            : base(race, carPhysic, controller)
        {
            carPhysic.engine.onNitroStatusChange += NitroStateChanged;
            // A full-screen glow sprite is appended to the UI root and starts fully transparent.
            nitroGlow = new TexturedRect().SetSprite(Atlas.Get("race")["nitro_glow"], SpriteSetMode.textureAndSize)
                .Style("width:100%;height:100%;")
                .AppendToRoot() as TexturedRect;
            nitroGlow.color = new Color(1f, 1f, 1f, 0);
        }

        private void NitroStateChanged(bool nitroState)
        {
            nitroEnabled = nitroState;
        }

        public override void Update(float dT)
        {
            base.Update(dT);

            if (nitroEnabled)
            {
                // At 4 per second a full ramp up or down takes 0.25 s.
                nitroProgress += Time.deltaTime*4f;
                if (nitroProgress > 1f)
                    nitroProgress = 1f;
            }
            else
            {
                nitroProgress -= Time.deltaTime*4f;
                if (nitroProgress < 0)
                    nitroProgress = 0f;
            }

            // Adds up to 4 to the blended field of view.
            fow = nitroProgress*4f;
            nitroGlow.color = new Color(1f, 1f, 1f, nitroProgress);

            // The realVisible checks make Show and Hide fire only when the ramp leaves or returns
            // to 0.
            if (nitroGlow.realVisible && nitroProgress <=0f)
                nitroGlow.Hide();
            if (!nitroGlow.realVisible && nitroProgress > 0f)
                nitroGlow.Show();

        }
    }

    public class Vibration : FallowState
    {
        #region Static and Const

        /// <summary>
        /// Curves keyed by speed that set the sway amplitude, the random jitter radius and how fast
        /// the sway runs.
        /// </summary>
        static AnimationCurve
            //зависимость магнетуды смещеня во времени от скорости
            magnetudeByVelocity = uc.CurveDeserealize("5:0:0.001436888:0.001436888;80.20255:0.05038873:0.000204093:0.000204093"),

            //зависимоть виброаниия на максимуме вибрации во времени от скорости
            vibrationByVelocity = uc.CurveDeserealize("5:0:0.0001896089:0.0001896089;95:0.02:6.852135E-05:6.852135E-05"),

            //зависимоть тайминга вибрации во времени от скорости
            timingByVelocity = uc.CurveDeserealize("5:0.3:0.001436888:0.001436888;79.5:0.6:0.000204093:0.000204093");


        #endregion

        #region Private fields

        bool skid;
        float time;

        #endregion

        #region Constructors

        public Vibration(DB.Race.Drag.Drag_Base race, Physic.Car.CarPhysic carPhysic, CarFallow controller)
            : base(race, carPhysic, controller)
        {
            carPhysic.onSkidChanged += SkidChanged;
        }

        #endregion

        #region Events handlers

        private void SkidChanged(bool skidState)
        {
            skid = skidState;
        }

        #endregion

        #region Virtual methods

        public override void Update(float dT)
        {
            base.Update(dT);

            //locals
            float velocity = controller.currentVelocity;

            // The phase advances at a speed-dependent rate, so the sway's pace follows the car's
            // speed.
            time += dT*timingByVelocity.Evaluate(velocity);

            // This reads the rotation CarFallow wrote on the previous frame, so the sway stays in
            // the screen plane.
            q rotation = controller.camera.rotation;
            var right = rotation*v.right; 
            var up = rotation*v.up;

            // sin(5t + π/2) equals cos(5t); with frequencies 5 and 4 the offset traces a looping
            // figure that repeats every 2π of time.
            float rightOffset = Mathf.Sin(5.0f*time + Mathf.PI*0.5f);
            float upOffset = Mathf.Sin(4f*time);

            var _position = (rightOffset*right + upOffset*up)* magnetudeByVelocity.Evaluate(velocity);
            
            float ramVibration = vibrationByVelocity.Evaluate(velocity);

            // Jitter radius comes from the curve, e.g. 0 at speed 5 and growing with speed.
            var randomVibration = Random.insideUnitSphere * ramVibration;
            _position += randomVibration; 

            if (skid)
            {
                // Skid jitter scales with the environment time scale and is damped to 30%
                // sideways.
                Vector3 skidVibration = Random.insideUnitSphere
                    *0.03f*race.environment.timeScale;
                skidVibration.x *= 0.3f;

                _position += skidVibration;
            }

            // Position and target get the same offset, so the camera moves without changing its
            // viewing direction.
            position = _position;
            target = _position;

        }

        #endregion
    }

}

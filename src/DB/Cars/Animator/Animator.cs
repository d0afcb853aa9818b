using System.Linq;
using DB.Physic.Car.Modificators;
using DB.Physic.Car;
using DB.Race;
using DB;

namespace DB.Cars.Animator
{
    /// <summary>
    /// Abstact class animator
    /// </summary>
    public abstract class Animator
    {

        public UnityEngine.Vector3 animationOffset;//Animation offset, START pposition + offrset = START CAR positin
        protected UnityEngine.Vector2 animationTorques;//animation torques on axises

        public UnityEngine.Transform relativeAnchor;

        protected PhysicModif phisicModif;//fake physic modificator
        protected Car car;//car
        protected CarPhysic carPhisic;//cars current phisic
        protected float progress;//progress [s]
        protected bool _isPlaying;


        /// <summary>
        /// Physics modificator that applies a fixed local torque each update while playing, used to
        /// fake roll and pitch.
        /// </summary>
        public class PhysicModif : Modificator
        {
            public UnityEngine.Vector3 loaclTorque;//torque (rad/s)
            private bool playing;

            public PhysicModif()
            {
                playing = true;
            }

            public void SetExpired()
            {
                Expire();
            }

            public void Pause()
            {
                playing = false;
            }

            public void Play()
            {
                playing = true;
            }


            public override void Update(float dTime)
            {
                base.Update(dTime);
                if (playing)
                    targetCar.ApplayTorqueLocal(loaclTorque);
            }

            public override void ApplayToCar(CarPhysic targetCar, Race.Race race)
            {
                base.ApplayToCar(targetCar, race);
            }

        }

        /// <summary>
        /// Creates new AnimatorBase
        /// </summary>
        public Animator() { }


        /// <summary>
        /// Appends car to animation
        /// </summary>
        /// <param name="car"></param>
        public virtual void SetCar(Car car)
        {
            // Later calls read carPhisic and phisicModif, so SetCar must run before Play, Pause or
            // Sample; Pause also dereferences car.
            this.car = car;
            carPhisic = this.car.physic;//we applay to output physic 
            carPhisic.LockWheelsRotation(true);
            // Torques are scaled per degree, so a curve value in degrees times this gives the
            // applied torque; the y axis is negated.
            animationTorques = car.animtionTorques / 90;
            animationTorques.y = -animationTorques.y;

            phisicModif = new PhysicModif();
            // The modificator keeps applying torque until RemoveFromCar expires it.
            this.car.physic.AddModificator(phisicModif);
        }

        /// <summary>
        /// Removes animaton from car and restores car physic properties
        /// </summary>
        public virtual void RemoveFromCar()
        {

            // Zeroes velocities and wheel spin so the car does not keep animation motion after
            // release.
            var p = carPhisic;
            var wheels = p.suspensionPhysic;
            p.angularVelocity = UnityEngine.Vector3.zero;
            p.velocity = UnityEngine.Vector3.zero;
            p.LockWheelsRotation(false);

            for (int i = 0; i < wheels.Length; i++)
                wheels[i].angularVelocity = 0;

            phisicModif.SetExpired();
        }


        /// <summary>
        /// Plays animation
        /// </summary>
        public void Play()
        {
            _isPlaying = true;
            if (phisicModif != null)
                phisicModif.Play();
        }

        /// <summary>
        /// Pause animation
        /// </summary>
        public void Pause()
        {
            _isPlaying = false;
            if (phisicModif != null)
                phisicModif.Pause();

            var p = car.physic;
            p.velocity = UnityEngine.Vector3.zero;
            p.angularVelocity = UnityEngine.Vector3.zero;

            var wheels = p.suspensionPhysic;
            for (int i = 0; i < wheels.Length; i++)
                wheels[i].angularVelocity = 0;
        }


        /// <summary>
        /// Updates animation
        /// </summary>
        /// <param name="dT">Delta time</param>
        public virtual void Update(float dT)
        {
            if (!_isPlaying)
                return;
            Sample(dT);
        }

        /// <summary>
        /// Sets animation playback time
        /// </summary>
        /// <param name="time"></param>
        public virtual void SetPlaybackTime(float time)
        {
            // Sample(1) uses dT 1 so the wheel spin estimate is divided by one second rather than
            // a frame step.
            progress = time;
            Sample(1);
        }

        /// <summary>
        /// Samples animation. Internal used;
        /// You should call Upadte method instead;
        /// </summary>
        /// <param name="dT"></param>
        public virtual void Sample(float dT = 1)
        {

        }

    }
}

/*
 * Docks map: once its bundle is ready it collects the scene's particle systems, starts two looping
 * background clips and sets a timer for one-shot clips that Update plays at random intervals.
 * Lanes sit 2.11 to either side of the centre, and the heating places are fixed points.
 * DidableAmbient stops the loops and the random clips, while Remove stops only the loops. Slow
 * motion is applied by setting the playback speed of every collected particle system.
 */
using LanteTra;
using UnityEngine;
using LanteTra.UI;

using Object = UnityEngine.Object;

namespace DB.Race.Maps.Region_1
{
    public class Docks : Map
    {
        SoundManager.ClipState sound_back_1;
        SoundManager.ClipState sound_back_2;
        AudioClip[] randomSounds;

        protected ParticleSystem[] particles;

        /// <summary>
        /// Seconds left until the next random clip; Update counts it down by dT.
        /// </summary>
        float soundDelay;

        public Docks() : base(MapID.region_1_Docks)
        {
            assetName = "map_docks";
        }

        public override void MapAssetPrepare(BundleDescriptor bundle)
        {
            base.MapAssetPrepare(bundle);
            // The array is filled only here, so SetSlowmotion needs MapAssetPrepare to have run
            // first, otherwise particles is still null.
            particles = environment.sceneGO.GetComponentsInChildren<ParticleSystem>();

            AudioClip bk = bundle.GetObject<AudioClip>("resources/background_1_sdelat_gromche");

            // Volume scales with the environment audio setting, and the returned ClipState is kept
            // so that the loop can be removed later.
            sound_back_1 = SoundManager.PlayIntarface(bk, 0.4f * Config.audio.environment, true);

            bk = bundle.GetObject<AudioClip>("resources/background_2");

            sound_back_2 = SoundManager.PlayIntarface(bk, 0.3f * Config.audio.environment, true);

            
            randomSounds = new AudioClip[2];

            randomSounds[0] = bundle.GetObject<AudioClip>("resources/goodok_1");
            randomSounds[1] = bundle.GetObject<AudioClip>("resources/goodok_2");

            // The first random clip comes after 5 to 14 seconds, because the int overload of
            // Random.Range excludes the upper bound.
            soundDelay = UnityEngine.Random.Range(5, 15);
        }


        public override void SetSlowmotion(float speed)
        {
            base.SetSlowmotion(speed);
            for (int i = 0; i < particles.Length; i++)
            {
                var ps = particles[i];
                ps.playbackSpeed = speed;
            }
        }


        public override PathPoint GetPathPoint(int index, float distance)
        {
            PathPoint p = new PathPoint();
            p.forward = Vector3.forward;
            p.position.z = distance;
            switch (index)
            {
                case 0: p.position.x = 2.11f; break;
                case 1: p.position.x = -2.11f; break;
            }
            return p;
        }



        public override void DidableAmbient()
        {
            base.DidableAmbient();
            // The removed check keeps a loop from being removed twice, since both this method and
            // Remove stop the same two clips.
            if ((sound_back_1 != null) && !sound_back_1.removed) sound_back_1.Remove();
            if ((sound_back_2 != null) && !sound_back_2.removed) sound_back_2.Remove();

            // Nulling the clip array is what stops Update from scheduling any more random clips.
            randomSounds = null;
        }


        public override void Update(float dT)
        {
            base.Update(dT);
            if (randomSounds != null)
            {
                // Example: with soundDelay at 0.01 and dT at 0.02 it drops to -0.01, one of the
                // two clips plays with its last argument drawn from 0.92 to 1.08, and the delay
                // restarts at 9 to 14 seconds; the overshoot is discarded.
                soundDelay -= dT;
                if (soundDelay < 0)
                {
                    SoundManager.PlayIntarface(
                        randomSounds[UnityEngine.Random.Range(0, randomSounds.Length)], 
                        0.6f * Config.audio.environment, 
                        false, 
                        0f, 
                        UnityEngine.Random.Range(0.92f, 1.08f)
                        );
                    soundDelay = UnityEngine.Random.Range(9, 15);
                }
            }
        }


        /// <summary>
        /// Only indices 0 and 1 get fixed coordinates; for any other index only the forward axis is
        /// set.
        /// </summary>
        public override PathPoint GetHeatingPlace(int index)
        {
            PathPoint p = new PathPoint();
            p.forward = Vector3.forward;
            switch (index)
            {
                case 0: p.position = new Vector3(3.22f, 0.96f, -54.5f); break;
                case 1: p.position = new Vector3(-3.9f, 0.93f, -55.6f); break;
            }
            return p;
        }
        
        public override void Remove()
        {

            // Unlike DidableAmbient, this leaves randomSounds in place.
            if ((sound_back_1 != null) && !sound_back_1.removed) sound_back_1.Remove();
            if ((sound_back_2 != null) && !sound_back_2.removed) sound_back_2.Remove();
            base.Remove();
        }

        /// <summary>
        /// Each call loads and parses the camera file and both car animation files again.
        /// </summary>
        public override AnimationSet GetStartAnimation()
        {
            AnimationSet anim = new AnimationSet();

            anim.SetCameraAnimation("camera_animation/startPosition/official/variant.0");
            anim.SetCarAnimations("car_animation/startPosition/official/variant.0.player", "car_animation/startPosition/official/variant.0.opponent", true);

            return anim;
        }

    }
}

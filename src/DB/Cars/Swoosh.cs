/*
 * Plays a whoosh sound each time a car passes one of a fixed list of z positions. Update has to be
 * called repeatedly. It checks only the next unpassed anchor, so at most one sound plays per call,
 * and it does nothing once every anchor is passed.
 */
using DB.Physic.Car;
using LanteTra.UI;
using UnityEngine;

namespace DB.Cars
{
    public class Swoosh
    {
        private struct Source
        {
            public float position;
            public int type;

            public Source(float pos, int type = 0)
            {
                position = pos;
                this.type = type;
            }
        }

        Source[] anchors;
        int curentAnchor;
        CarPhysic target;
        public Swoosh(CarPhysic target)
        {
            this.target = target;
            curentAnchor = 0;
            anchors = new Source[]
            {
                new Source(42.8f),
                new Source(73.4f),
                new Source(116.8f),
                new Source(139.1f, 0),
                new Source(167.2f, 0),
                new Source(209.7f, 0),
                new Source(245.5f, 0),
                new Source(296f),
                new Source(352f)
            };
        }

        public void Update()
        {
            if (curentAnchor >= anchors.Length)
            {
                return;
            }
            // Anchors trigger early by a look-ahead proportional to forward speed: 0.2 × velocity
            // below 36 and 0.15 × velocity at or above it. At a speed of 30 the look-ahead is 6,
            // so the 42.8 anchor fires at z 36.8.
            float d = 0f;
            if (target.velocity.z < 36f)
            {
                d = target.velocity.z * 0.2f;
            }
            else
            {
                d = target.velocity.z * 0.15f;
            }
            if (anchors[curentAnchor].position <= target.position.z + d)
            {
                curentAnchor++;
                // The same speed threshold picks the normal or the fast sound, each with slightly
                // randomised pitch and volume.
                if (target.velocity.z < 36f)
                {
                    string sfx = "race.swoosh";
                    var pitch = UnityEngine.Random.Range(0.9f, 1f);
                    var vol = UnityEngine.Random.Range(0.9f, 1.1f);
                    SoundManager.PlayIntarface(sfx, pitch, false, 0f, vol, false);
                }
                else
                {
                    string sfx = "race.swoosh_fast";
                    var vol = UnityEngine.Random.Range(0.9f, 1f);
                    var pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                    SoundManager.PlayIntarface(sfx, vol, false, 0f, pitch, false);
                }
            }
        }
    }
}

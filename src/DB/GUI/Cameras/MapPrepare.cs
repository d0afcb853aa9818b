using System;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Cameras
{
    /// <summary>
    /// The fly-in before the start: the camera comes down the track from high above the far end
    /// to behind the player's car at the start line in flyTime seconds (eased), then calls
    /// onComplited once.
    /// </summary>
    public class MapPrepare : CameraController
    {
        public const float flyTime = 3f;
        static readonly Vector3 startOffset = new Vector3(0f, 40f, 150f);
        static readonly Vector3 endOffset = new Vector3(0f, 2f, -7f);

        readonly DB.Race.Race race;
        readonly Action onComplited;
        float time;
        bool complited;

        public MapPrepare(DB.Race.Race race, Action onComplited)
        {
            this.race = race;
            this.onComplited = onComplited;
        }

        public float progress
        {
            get { return Mathf.Clamp01(time / flyTime); }
        }

        public override void Update()
        {
            base.Update();
            time += Time.deltaTime;

            Vector3 car = race.members[0].physic.position;
            float t = Mathf.SmoothStep(0f, 1f, progress);
            Vector3 position = Vector3.Lerp(car + startOffset, car + endOffset, t);
            camera.position = position;
            Vector3 look = car + Vector3.up * 0.8f - position;
            if (look.sqrMagnitude > 1e-6f)
                camera.rotation = Quaternion.LookRotation(look);

            if (!complited && time >= flyTime)
            {
                complited = true;
                if (onComplited != null)
                    onComplited();
            }
        }
    }
}

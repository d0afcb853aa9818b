/*
 * Holds the camera at a fixed point and orientation and lets it drift slowly around that pose. The
 * drift comes from a velocity refreshed every 0.2 s with a random kick, a pull back toward the
 * rest pose and light damping. That velocity moves a small offset, which is added both to the
 * position and, scaled, to the Euler angles. The constructor fills per-slot position and rotation
 * tables, and SetFocusSlot stores the chosen slot as an index.
 */
using System;
using DB.Sound;
// using DB.Tutorial; (no such namespace in this version)
// using DB.World; (no such namespace in this version)
using LanteTra;
// using LanteTra.Particles; (no such namespace in this version)
using LanteTra.Tweens;
using LanteTra.Tweens.Curves;
using LanteTra.UI;
using LanteTra.UI.Widgets;
// using LanteTra.Unity.UI.Style; (no such namespace in this version)
using UnityEngine;

using Random = UnityEngine.Random;

namespace DB.GUI.Cameras
{
    public class Settings : CameraController
    {
        #region Private fields

        private Vector3[] pos;
        private Quaternion[] rot;
        private int currentIndex;

        private Vector3 cameraOffset;
        private Vector3 offsetVelocity;

        private float veloUpdateDelay;

        #endregion

        #region Constructor

        public Settings()
        {
            //Настройка для левого переднего крыла 
            pos = new Vector3[8];
            rot = new Quaternion[8];
            pos[0] = new Vector3(-1.421F, 0.71F, 3.363F);
            rot[0] = Quaternion.Euler(6.103F, 147.79F, 13.43F);

            //передний бампер
            pos[1] = new Vector3(-1.345F, 0.601F, 3.443F);
            rot[1] = Quaternion.Euler(6.21F, 147.79F, 13.43F);
            //капот 
            pos[2] = new Vector3(-1.19F, 1.476F, 3.202F);
            rot[2] = Quaternion.Euler(23.54F, 153.22F, 0F);

            //задний бампер
            pos[4] = new Vector3(-1.339F, 0.802F, -3.739F);
            rot[4] = Quaternion.Euler(4.41F, 29.06F, 0.808F);
            //правое заднее крыло
            pos[5] = new Vector3(-1.052F, 0.853F, -3.889F);
            rot[5] = Quaternion.Euler(4.39F, 29.06F, 0.808F);
            //багажник 
            pos[6] = new Vector3(1.42F, 1.86F, -3.307F);
            rot[6] = Quaternion.Euler(24.4F, 327.06F, 5.579F);

            //покраска
            pos[3] = new Vector3(-2.886F, 1.147F, 0.594F);
            rot[3] = Quaternion.Euler(11.46F, -254.81F, 358.14F);


        }

        #endregion

        #region main API

        public void SetFocusSlot(Cars.StylingSlots slot)
        {
            // The slot enum value is used directly as an index into the eight-entry tables.
            currentIndex = (int)slot;
        }

        private Vector3 PrepareInitVector(Vector3 v)
        {
            // The vector is a struct parameter, so only the returned copy is lowered and the
            // caller's vector is unchanged.
            v.y -= 0.7f; //<---- инишл хай
            return v;
        }

        #endregion

        #region Unity callbacks

        public override void Update()
        {
            base.Update();

            veloUpdateDelay += Time.deltaTime;
            // The velocity changes in steps every 0.2 s, while the offset moves smoothly every
            // frame.
            if (veloUpdateDelay > .2f)
            {
                // For example, with an offset of (1,0,0) and zero velocity, the velocity becomes
                // -0.5 on X plus a random kick of at most 0.3.
                offsetVelocity += Random.insideUnitSphere*0.3f + (-cameraOffset*0.5f) - offsetVelocity*0.03f;
                veloUpdateDelay = 0;
            }

            // The small 0.012 factor keeps the drift to a slow, small wander.
            cameraOffset += offsetVelocity * Time.deltaTime* .012f;

            camera.focusDistance = 1.5f;
            camera.position = new Vector3(-4.48f, 1f, -0.045f) + cameraOffset;
            // The offset is read as degrees times 5, so 0.1 on X tilts the view by 0.5°; the base
            // rotation is applied first and the wobble about world axes on top.
            camera.rotation = Quaternion.Euler(cameraOffset*5f) * Quaternion.Euler(6, 90, 0);

        }

        #endregion
    }
}

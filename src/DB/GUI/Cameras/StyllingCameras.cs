/*
 * Camera controllers for car styling screens. Styling shows a fixed pose per styling slot with a
 * slow random sway. VinylPjojection snaps to one of five views of the car chosen by side.
 * WheelsPrewiew frames two wheels taken from the suspensionPhysic entries hlW and hrW and eases
 * between them. Styling and VinylPjojection write their pose into the camera every Update, while
 * WheelsPrewiew hands each pose to SetAnchor of its FloatHandledCamera base with a floating
 * magnitude of 0.375.
 */
using System;
using DB.Cars;
using DB.GUI.Features;
using DB.Physic.Car;
// using DB.Styling; (no such namespace in this version)
using LanteTra.Math;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Cameras
{
    public class Styling : CameraController
    {
        /// <summary>
        /// Indexed by the StylingSlots value cast to int; the arrays hold eight entries and the
        /// constructor fills seven.
        /// </summary>
        Vector3[] pos;
        Quaternion[] rot;

        int currentIndex;

        Vector3 cameraOffset;
        Vector3 offsetVelocity;
        float veloUpdateDelay;
        private enum State
        {
            interpolate, idle
        }

        public Styling()
        {
            pos = new Vector3[8];
            rot = new Quaternion[8];

            pos[(int)StylingSlots.paint] = new Vector3(-1.421f, 0.71f, 3.363f);
            rot[(int)StylingSlots.paint] = Quaternion.Euler(6.103f, 147.79f, 13.43f);

            pos[(int)StylingSlots.vynil] = new Vector3(-1.345f, 0.601f, 3.443f);
            rot[(int)StylingSlots.vynil] = Quaternion.Euler(6.21f, 147.79f, 13.43f);

            pos[(int)StylingSlots.bone] = new Vector3(-1.19f, 1.476f, 3.202f);
            rot[(int)StylingSlots.bone] = Quaternion.Euler(23.54f, 153.22f, 0f);

            pos[(int)StylingSlots.tint] = new Vector3(-1.339f, 0.802f, -3.739f);
            rot[(int)StylingSlots.tint] = Quaternion.Euler(4.41f, 29.06f, 0.808f);

            pos[(int)StylingSlots.headlights] = new Vector3(-1.052f, 0.853f, -3.889f);
            rot[(int)StylingSlots.headlights] = Quaternion.Euler(4.39f, 29.06f, 0.808f);

            pos[(int)StylingSlots.hood] = new Vector3(1.42f, 1.86f, -3.307f);
            rot[(int)StylingSlots.hood] = Quaternion.Euler(24.4f, 327.06f, 5.579f);

            pos[(int)StylingSlots.wheels] = new Vector3(-2.886f, 1.147f, 0.594f);
            rot[(int)StylingSlots.wheels] = Quaternion.Euler(11.46f, -254.81f, 358.14f);
        }

        public void SetFocusSlot(StylingSlots slot)
        {
            // The switch is immediate, with no transition between slot poses.
            this.currentIndex = (int)slot;
        }

        Vector3 PrepareInitVector(Vector3 v)
        {
            v.y -= 0.7f;
            return v;
        }

        public override void Update()
        {
            base.Update();
            veloUpdateDelay+=Time.deltaTime;
            if (veloUpdateDelay > 0.2f)
            {
                // Every 0.2 seconds the sway velocity gets a random kick of up to 0.3, a spring
                // pull of half the current offset back toward zero, and 3% damping, which keeps
                // the offset wandering around the preset pose. Example: with offset (0.1, 0, 0)
                // the spring term adds -0.05 along x.
                offsetVelocity+=UnityEngine.Random.insideUnitSphere*0.3f + (-cameraOffset*0.5f) - offsetVelocity * 0.03f;
                veloUpdateDelay = 0;
            }

            // The extra 0.03 factor makes the drift slow. The same offset times 5 is used as Euler
            // degrees to tilt the view, so an offset of 0.1 tilts it about half a degree.
            cameraOffset += offsetVelocity * Time.deltaTime * 0.03f;

            this.camera.focusDistance = 1.5f;
            this.camera.position = this.pos[this.currentIndex] + this.cameraOffset;
            this.camera.rotation = Quaternion.Euler(cameraOffset * 5f) * this.rot[this.currentIndex];
        }
    }

    public class VinylPjojection : CameraController
    {
        struct CameraViewport
        {
            public Vector3 position;
            public Quaternion rotation;

            public CameraViewport (Vector3 position, Quaternion rotation)
            {
                this.position = position;
                this.rotation = rotation;
            }
        }

        private int currentIndex;

        CameraViewport[] viewportData;
        CameraViewport currentViewport;
        public VinylPjojection()
        {

            // Indexed by the Aero.Side value cast to int; only the five sides below are filled.
            viewportData = new CameraViewport[10];



            // Side views sit 3.2 units out on x facing inward, the top view looks straight down
            // from 3.6 up, and front and back sit 3.4 units along z facing the car.
            viewportData[(int)DB.Cars.Aero.Side.left] = new CameraViewport(new Vector3(-3.2f, 0.5f, -0.1f), Quaternion.Euler(0f, 90f, 0f));
            viewportData[(int)DB.Cars.Aero.Side.right] = new CameraViewport(new Vector3(3.2f, 0.5f, -0.1f), Quaternion.Euler(0f, 270f, 0f));
            viewportData[(int)DB.Cars.Aero.Side.top] = new CameraViewport(new Vector3(-0.07f, 3.6f, -0.1f), Quaternion.Euler(90f, 90f, 0f));
            viewportData[(int)DB.Cars.Aero.Side.front] = new CameraViewport(new Vector3(0f, 0.4f, 3.4f), Quaternion.Euler(0f, 180f, 0f));
            viewportData[(int)DB.Cars.Aero.Side.back] = new CameraViewport(new Vector3(0f, 0.7f, -3.4f), Quaternion.Euler(6f, 0f, 0f));

        }

        public void SetFocusSide(DB.Cars.Aero.Side side)
        {
            // Only stores the viewport; the camera moves on the next Update.
            this.currentViewport = viewportData[(int)side];
        }

        Vector3 PrepareInitVector(Vector3 v)
        {
            v.y -= 0.7f;
            return v;
        }

        public override void Update()
        {
            base.Update();
            camera.position = currentViewport.position;
            camera.rotation = currentViewport.rotation;
        }
    }

    public class WheelsPrewiew : FloatHandledCamera
    {

        enum Routine
        {
            idle, toSlot1, toSlot2, toSlot3
        }

        Routine currentRoutine;
        float routineProgress;

        Vector3 slot1_pos;
        Vector3 slot2_pos;
        Vector3 slot3_pos;
        Quaternion slot1_rot;
        Quaternion slot2_rot;
        Quaternion slot3_rot;

        private int currentSlot;

        private const float travelTime = .6f;

        public WheelsPrewiew(Car car, int startSlot = 0)
        {

            var suspension = car.physic.suspensionPhysic[(int)SuspensionID.hlW];
            var wheelPoint = suspension.basePoint;

            // The suspension base point is lowered by the minimal height plus pastStroke before
            // conversion to world space.
            wheelPoint.y = wheelPoint.y - (suspension.suspMiminalHeihgt + suspension.pastStroke);
            Vector3 lookDirection = new Vector3(-1, 0.1f, 0.5f);
            // The camera sits one unit along -x, 0.1 up and half a unit along z from that point,
            // and looks back along the opposite vector so it faces the point.
            this.slot1_pos = car.physic.PointToWorld(wheelPoint) + lookDirection;
            this.slot1_rot = Quaternion.LookRotation(-lookDirection);


            suspension = car.physic.suspensionPhysic[(int)SuspensionID.hrW];
            wheelPoint = suspension.basePoint;

            wheelPoint.y = wheelPoint.y - (suspension.suspMiminalHeihgt + suspension.pastStroke);
            lookDirection = new Vector3(-1, 0.1f, -0.5f);
            this.slot2_pos = car.physic.PointToWorld(wheelPoint) + lookDirection;
            this.slot2_rot = Quaternion.LookRotation(-lookDirection);

            // The third view is 40% of the way from the second view toward the first, pushed 0.9
            // further along -x, with the rotation blended the same way.
            this.slot3_pos = Vector3.Lerp(slot2_pos, slot1_pos, 0.4f) + new Vector3(-0.9f, 0f, 0f);
            this.slot3_rot = Quaternion.Lerp(slot2_rot, slot1_rot, 0.4f);

            this.currentSlot = startSlot;
            // Only start slots 0, 1 and 2 set an anchor.
            switch (startSlot)
            {
                case 0:
                    this.SetAnchor(slot1_pos, slot1_rot);
                    break;
                case 1:
                    this.SetAnchor(slot2_pos, slot2_rot);
                    break;
                case 2:
                    this.SetAnchor(slot3_pos, slot3_rot);
                    break;
            }
            this.floatingMagnetude = 0.375f;
            currentRoutine = Routine.idle;
        }

        public void SetSlot(int slot)
        {
            // A repeated request for the current slot is ignored, so a running move is not
            // restarted. Slot 0 starts the move to the first view and slot 1 the move to the
            // second.
            if (this.currentSlot == slot)
                return;

            this.currentSlot = slot;

            if (slot == 1)
            {
                this.currentRoutine = Routine.toSlot2;
            }

            if (slot == 0)
            {
                this.currentRoutine = Routine.toSlot1;
            }

            this.routineProgress = 0;

        }

        public override void Update()
        {

            routineProgress += Time.deltaTime;
            // Each move runs for 0.6 seconds of accumulated time and starts from the fixed pose of
            // the other slot, not from the current pose; 0.3 seconds in, progress is 0.5 before
            // easing. While idle, the counter keeps growing but is not read.
            float progress = routineProgress / travelTime;
            float sugmoid = 0;
            switch (currentRoutine)
            {
                case Routine.toSlot1:
                    if (progress >= 1)
                    {
                        this.currentRoutine = Routine.idle;
                        progress = 1;
                    }

                    sugmoid = Interpolation.HermiteCubicSimple(0f, 0f, progress);
                    // Written out by hand, this is the same linear blend as the Vector3.Lerp in
                    // the other case.
                    SetAnchor(this.slot2_pos * (1 - sugmoid) + this.slot1_pos* sugmoid, Quaternion.Slerp(slot2_rot, slot1_rot, sugmoid));
                    break;

                case Routine.toSlot2:
                    if (progress >= 1)
                    {
                        this.currentRoutine = Routine.idle;
                        progress = 1;
                    }
                    
                    sugmoid = Interpolation.HermiteCubicSimple(0f, 0f, progress);
                    SetAnchor(Vector3.Lerp(slot1_pos, slot2_pos, sugmoid), Quaternion.Slerp(slot1_rot, slot2_rot, sugmoid));
                    break;
            }

            base.Update();
        }
    }
}

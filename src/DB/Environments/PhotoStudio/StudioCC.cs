/*
 * Runs the orbit-free studio camera. It stores its position as an offset in the area holder's
 * local space, plus pitch and yaw angles. Starting values are copied from the garage camera.
 * Translate and Dolly move the offset along the camera's axes and then clamp it to the current
 * area. Update rebuilds the rotation only when the angles changed, and each frame maps both onto
 * the holder's transform. Moving or turning the holder therefore carries the camera with it.
 */
using System.Linq;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public class StudioCC : CameraController
    {
        

        private Vector3 areaOffset;
        private readonly Transform areaTransform;
        private Quaternion areaRotation;

        private bool needUpdateRotation = true;

        private SceneArea currentArea;

        private float pitch;
        private float yaw;

        public StudioCC(SceneStudio studio)
        {
			areaTransform = studio.areaHolder.transform;
            BaseInits();
            studio.onAreaChanged += AreaChanged;
        }

        private void AreaChanged(SceneArea area)
        {
            currentArea = area;
            CheckPosition();
        }

        private void BaseInits()
        {
			// The starting pose comes from Garage.current's camera, so that camera must exist when
			// the studio is built.
			Transform target = Garage.current.cameraController.camera.unityCamera.transform;
			Vector3 currentRotation = target.rotation.eulerAngles;
			areaOffset = target.position;
            // DeltaAngle maps an Euler value such as 350 to -10, so the ±85 clamp in AddPitch
            // works on a signed angle.
            pitch = Mathf.DeltaAngle(0, currentRotation.x);
            yaw = currentRotation.y;
        }

        internal void AddPitch(float delta)
        {
            pitch += delta;
			// The clamp keeps the camera short of looking straight up or down.
			if (pitch < -85) pitch = -85;
			if (pitch > 85) pitch = 85;
            needUpdateRotation = true;
		}

        internal void AddYaw(float delta)
        {
            yaw += delta;
            // Yaw wraps into [0, 360]. For example, 10 plus a delta of -15 gives -5, which wraps
            // to 355.
            if (yaw < 0) yaw += 360;
            if (yaw > 360) yaw -= 360;
            needUpdateRotation = true;
        }

        public void Translate(Vector2 translation)
        {
            // Camera right and up are turned into holder-local directions, because areaOffset
            // lives in holder space.
            Vector3 rightDirection = areaTransform.InverseTransformDirection(_camera.right);
            Vector3 upDirection = areaTransform.InverseTransformDirection(_camera.up);
            // converts move direction from local space to world space
            areaOffset += rightDirection * translation.x + upDirection * translation.y;
            CheckPosition();
        }

        internal void Dolly(float distance)
        {
            Vector3 forwardDirection = areaTransform.InverseTransformDirection(_camera.forward);
            areaOffset += forwardDirection * distance;
            CheckPosition();
        }

        /// <summary>
        /// The clamp keeps the camera height in [0.2, area height], and X and Z within one unit
        /// beyond the car's area. For the garage, that is x and z in [-7, 7] and y at most 4.5.
        /// </summary>
        private void CheckPosition()
        {
            if (areaOffset.y < 0.2f)
            {
                areaOffset.y = 0.2f;
            }
            if (areaOffset.y > currentArea.height)
            {
                areaOffset.y = currentArea.height;
            }

            if (areaOffset.x < -currentArea.size.x - 1)
            {
                areaOffset.x = -currentArea.size.x - 1;
            }
            if (areaOffset.x > currentArea.size.x + 1)
            {
                areaOffset.x =currentArea.size.x + 1;
            }

            if (areaOffset.z < -currentArea.size.y - 1)
            {
                areaOffset.z =-currentArea.size.y - 1;
            }
            if (areaOffset.z > currentArea.size.y + 1)
            {
                areaOffset.z =currentArea.size.y + 1;
            }
        }

        private void UpdateRotation()
        {
            needUpdateRotation = false;
			// Pitch about the local X axis is applied before yaw about Y, so the camera never
			// rolls.
			areaRotation = Quaternion.Euler(0, yaw, 0) * Quaternion.Euler(pitch, 0, 0);
        }

        /// <summary>
        /// The rotation is rebuilt only after AddPitch or AddYaw. The position and rotation are
        /// recomposed every frame from the holder's current transform.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (needUpdateRotation) UpdateRotation();
            Vector3 position = areaTransform.TransformPoint(areaOffset);
            Quaternion rotation = areaTransform.rotation * areaRotation;
            _camera.position = position;
            _camera.rotation = rotation;
		}
    }
}

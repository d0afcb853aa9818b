/*
 * A CameraController subclass that declares only a private position vector and a rotation-angle
 * vector.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public class HandledCamera : CameraController
    {
        private Vector3 position;
        private Vector3 rotationAngle;
    }
}

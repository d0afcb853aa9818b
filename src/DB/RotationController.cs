/*
 * Picks a motion sensor at Init, preferring the gyroscope, which it enables, then the
 * accelerometer, and otherwise marking rotation as unsupported. Update reads the accelerometer
 * whatever sensor was picked and stores the normalized vector and a tilt angle. Disable turns off
 * the gyroscope and marks the sensor unsupported.
 */
using UnityEngine;

namespace DB
{
    public static class RotationController
    {
        public enum SensorType
        {
            accelerometr,
            gyroscope,
            notSupported,
        }
        static SensorType currentSensor;

        public static Vector3 gravityRow;
        public static float angle;

        public static SensorType GetSensorType()
        {
            return currentSensor;
        }

        public static void Init()
        {

            if (SystemInfo.supportsGyroscope)
            {
                currentSensor = SensorType.gyroscope;
                Input.gyro.enabled = true;


            }
            else if (SystemInfo.supportsAccelerometer)
            {
                currentSensor = SensorType.accelerometr;
            }
            else
            {
                currentSensor = SensorType.notSupported;
            }
        }

        public static void Disable()
        {
            switch (currentSensor)
            {
                case SensorType.gyroscope:
                    Input.gyro.enabled = false;

                    break;
            }
            currentSensor = SensorType.notSupported;
        }

        public static void Update()
        {
            Vector3 gravRow = Vector3.zero;

            gravRow = (Input.acceleration.normalized);

            // The input is normalized, so x lies in [-1, 1] and the result is in radians between
            // -π/2 and π/2; x = 0.5 gives about 0.524 (30°), and a zero reading normalizes to
            // zero, giving 0.
            float a = Mathf.Asin(gravRow.x);

            gravityRow = gravRow;
            angle = a;
        }
    }
}

/*
 * Drives a dashboard shift lamp, a bare GameObject shown while engine revs reach onShare of the
 * maximum. CreateGO makes the object lazily, so SetCar and SetTransform work in either order, and
 * SetCar hangs it under the cockpit model. Update must run each frame and touches the object only
 * when the lit state flips. Remove destroys the object and drops the car.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Cars.Cockpit
{
    /// <summary>
    /// Shift light on the dashboard: lit while the engine turns above onShare of its rev limit.
    /// </summary>
    public class SimpleLamp
    {
        public float onShare = 0.92f;

        GameObject lampGO;
        Transform lampTransform;
        CarPhysic phisics;
        bool _isOn;

        public GameObject CreateGO()
        {
            if (lampGO == null)
            {
                lampGO = new GameObject("shift lamp");
                lampTransform = lampGO.transform;
                lampGO.SetActive(false);
            }
            return lampGO;
        }

        public void SetCar(BodyObject cockpitModel, CarPhysic phisics)
        {
            this.phisics = phisics;
            CreateGO();
            if (cockpitModel != null && cockpitModel.gameObject != null)
                lampTransform.parent = cockpitModel.gameObject.transform;
        }

        public void SetTransform(Vector3 localPosition, Quaternion localRotation)
        {
            CreateGO();
            lampTransform.localPosition = localPosition;
            lampTransform.localRotation = localRotation;
        }

        public void Update()
        {
            bool on = false;
            if (phisics != null && phisics.engine != null && phisics.engine.maxRPM > 0)
                on = phisics.engine.currentRPM >= phisics.engine.maxRPM * onShare;

            // SetActive is called only on a change, not on every frame.
            if (on != _isOn)
            {
                _isOn = on;
                if (lampGO != null)
                    lampGO.SetActive(on);
            }
        }

        public void Remove()
        {
            if (lampGO != null)
                Object.Destroy(lampGO);
            lampGO = null;
            lampTransform = null;
            phisics = null;
        }
    }
}

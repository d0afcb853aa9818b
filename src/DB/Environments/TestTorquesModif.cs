/*
 * Car modificator for manual torque checks. While keypad 4 or 6 is held it applies the selected
 * car's animation torque x around the local z axis in the positive or negative direction, and
 * while keypad 8 or 2 is held it applies torque y around the local x axis. SetExpired makes Expire
 * callable from outside.
 */
using DB.Cars;
using DB.Physic.Car;
using DB.Physic.Car.Modificators;
using DB.Race;

using LanteTra;
using LanteTra.Tools.Unity;



using UnityEngine;

namespace DB.Environments
{
    public class TestTorquesModif : Modificator
    {
        public TestTorquesModif() : base()
        {
            Debug.Log("Start animationTorques test");
        }

        public void SetExpired()
        {
            Expire();
        }

        public override void Update(float dTime)
        {
            base.Update(dTime);

            if (Input.GetKey(KeyCode.Keypad4))
            {
                targetCar.ApplayTorqueLocal(new Vector3(0f,0f, Car.selected.animtionTorques.x));
            }
            if (Input.GetKey(KeyCode.Keypad6))
            {
                targetCar.ApplayTorqueLocal(new Vector3(0f, 0f, -Car.selected.animtionTorques.x));
            }
            if (Input.GetKey(KeyCode.Keypad8))
            {
                targetCar.ApplayTorqueLocal(new Vector3(Car.selected.animtionTorques.y, 0f, 0f));
            }
            if (Input.GetKey(KeyCode.Keypad2))
            {
                targetCar.ApplayTorqueLocal(new Vector3(-Car.selected.animtionTorques.y, 0f, 0f));
            }
        }

        public override void ApplayToCar(CarPhysic targetCar, DB.Race.Race race)
        {
            base.ApplayToCar(targetCar, race);
        }
    }
}

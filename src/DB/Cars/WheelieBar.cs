/*
 * Reads the wheelie bar's mount point from config, and loads the bar's body model as a car part.
 */
using LanteTra;
using LanteTra.Common;
using UnityEngine;

namespace DB.Cars
{
    public struct WheelieBarData
    {
        public Vector3 basePoint;

        /// <summary>
        /// posY goes to y and posX to z, x is always 0, and missing keys give 0.
        /// </summary>
        public static WheelieBarData Parse(System.Collections.Generic.Dictionary<string, object> root)
        {
            return new WheelieBarData()
            {
                basePoint = new Vector3(0, root.GetFloat("posY", 0f), root.GetFloat("posX", 0f)),
            };
        }
    }

    public class WheelieBarVisual
    {
        Car      car;
        public BodyObject barModel;
        public WheelieBarVisual(Car car,Paint paint) {
            barModel = new BodyObject(car,paint);
        }
        public void LoadModel() {
            barModel.LoadAsset("wheelieBar");
        }
    }
}

using UnityEngine;
using LanteTra.Common;

namespace DB.Cars.Cockpit
{
    /// <summary>
    /// The driver's hands seen in the cockpit: one on the steering wheel rim, one on the gear lever,
    /// placed from the car prefab's CockpitHandsParams.
    /// </summary>
    public class CockpitHands
    {
        GameObject root;
        Transform leftHand;
        Transform rightHand;
        bool visible = true;

        /// <summary>
        /// Creates the hand objects (from Resources "models/hands/left" and "right" when present).
        /// </summary>
        public CockpitHands InitModels()
        {
            if (root != null)
                return this;

            root = new GameObject("cockpit hands");
            leftHand = CreateHand("left");
            rightHand = CreateHand("right");
            root.SetActive(visible);
            return this;
        }

        Transform CreateHand(string side)
        {
            GameObject hand = null;
            var template = Resources.Load<GameObject>("models/hands/" + side);
            if (template != null)
                hand = Object.Instantiate(template);
            if (hand == null)
                hand = new GameObject("hand " + side);
            hand.name = "hand " + side;
            hand.transform.parent = root.transform;
            return hand.transform;
        }

        /// <summary>
        /// Hangs the hands in the car: the left hand on the wheel rim at swRoll degrees, the right
        /// hand on the gear lever.
        /// </summary>
        public CockpitHands SetCar(Car car)
        {
            InitModels();
            CockpitHandsParams p = car.cockpitHandsParams;

            var rootTransform = root.transform;
            rootTransform.parent = car.partsHolderTransform;
            rootTransform.localPosition = p.position;
            rootTransform.localRotation = Quaternion.identity;

            // Point on the rim of a wheel of radius swRadius tilted by swAngle around x.
            Quaternion wheelTilt = Quaternion.Euler(p.swAngle, 0, 0);
            Vector3 rim = Quaternion.Euler(0, 0, p.swRoll) * new Vector3(-p.swRadius, 0, 0);
            leftHand.localPosition = p.swPosition - p.position + wheelTilt * rim + Vector3.up * p.swHeight;
            leftHand.localRotation = wheelTilt;
            leftHand.localScale = Vector3.one * (p.girth > 0 ? p.girth : 1f);

            rightHand.localPosition = p.gbxPosition - p.position;
            rightHand.localRotation = Quaternion.identity;
            rightHand.localScale = leftHand.localScale;
            return this;
        }

        public void Show()
        {
            visible = true;
            if (root != null)
                root.SetActive(true);
        }

        public void Hide()
        {
            visible = false;
            if (root != null)
                root.SetActive(false);
        }

        public void Remove()
        {
            if (root != null)
                Object.Destroy(root);
            root = null;
        }
    }
}

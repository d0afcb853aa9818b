/*
 * Card smoke particle effect whose objects are cloned from one prefab kept in a static field
 * shared by every instance. PreloadPrefab must run before any instance builds its object, and
 * particle size and speed scale with screen height.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Chests
{
    public class CardSmokeParticles : LanteTra.UI.Particles
    {
        private static GameObject prefab;

        public CardSmokeParticles()
        {
            SetParticleSize(new Unit(0.2f, SUnit.screenHeight));
            SetParticleSpeed(new Unit(0.06f, SUnit.screenHeight));
        }

        protected override CashedObject InitGO()
        {
            var go = MonoBehaviour.Instantiate(prefab);
            var wrapper = new CashedObject(go);
            return wrapper;
        }

        public static void PreloadPrefab()
        {
            // Loads only once; later calls keep the cached prefab.
            if (prefab == null)
                prefab = Resources.Load("models/chest/card_smoke") as GameObject;
        }

        public static void ReleasePrefab()
        {
        }
    }
}

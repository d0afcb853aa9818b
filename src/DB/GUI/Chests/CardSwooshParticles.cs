/*
 * Swoosh particle effect emitted from a tall thin strip sized in screen-height units, with objects
 * cloned from a prefab in a static field shared by all instances.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Chests
{
    public class CardSwooshParticles : LanteTra.UI.Particles
    {
        private static GameObject prefab;

        public CardSwooshParticles() 
        {
            SetParticleSize(new Unit(0.25f, SUnit.screenHeight));
            SetParticleSpeed(new Unit(0.1f, SUnit.screenHeight));
            width = new Unit(0.01f, SUnit.screenHeight);
            height = new Unit(0.34f, SUnit.screenHeight);
        }

        protected override CashedObject InitGO() 
        {
            var go = MonoBehaviour.Instantiate(prefab);
            var wrapper = new CashedObject(go);
            return wrapper;
        }

        public static void PreloadPrefab()
        {
            // Reloads on every call, unlike the smoke and sparks effects.
            prefab = Resources.Load("models/chest/card_swoosh") as GameObject;
        }

        public static void ReleasePrefab()
        {
            // Dropping the reference lets UnloadUnusedAssets free the prefab; InitGO then needs
            // PreloadPrefab again.
            prefab = null;
            Resources.UnloadUnusedAssets();
        }
    }
}

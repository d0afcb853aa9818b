/*
 * Subclasses the UI Particles element without adding any state or behaviour.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Particles
{
    public class RaceEndVictory : LanteTra.UI.Particles
    {
        public RaceEndVictory() : base()
        {
        }
    }
}

/*
 * Load accepts the cars section of saved progress but reads nothing from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DB.Progress
{
    public static class CarsState
    {
        public static void Load(Dictionary<string, object> json)
        {
           
        }
    }
}

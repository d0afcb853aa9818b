/*
 * Pairs the outcome of loading the game with the parsed progress JSON. Both are read-only fields
 * set together in the constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DB.Progress
{
    public struct GameLoadingResult
    {
        public readonly LoadingResult result;
        public readonly Dictionary<string, object> progress;

        public GameLoadingResult(LoadingResult result, Dictionary<string, object> progress)
        {
            this.result = result;
            this.progress = progress;
        }        
    }
}

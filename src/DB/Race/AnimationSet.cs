/*
 * Holds one camera animation and two car animations, each loaded from a text resource and parsed
 * as JSON, which maps use to describe a start sequence. Each setter loads the asset through
 * Resources, parses it into its animation type and then unloads the text asset. A failure is
 * reported and leaves that slot unset instead of throwing to the caller.
 */
using DB.Cars.Animator;
using LanteTra;
using LanteTra.DataProcess;
using LanteTra.Develop;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DB.Race
{
    /// <summary>
    /// Because this is a struct, a returned copy carries its own field values, but the cars array
    /// is shared by reference between copies.
    /// </summary>
    public struct AnimationSet
    {
        public bool relativeTrack { private set; get; }

        public CameraAnimation camera;
        public DB.Cars.Animator.Animator[] cars;


        public void SetCameraAnimation(string path)
        {
            try
            {
                // A missing resource makes Resources.Load return null, so reading text throws and
                // lands in the catch; camera then keeps its previous value.
                var fileText = Resources.Load<TextAsset>(path);
                camera = CameraAnimation.ParseJSON(Json.Parse(fileText.text) as Dictionary<string, object>);
                Resources.UnloadAsset(fileText);
            }
            catch (Exception e)
            {
                DevTools.Report("AnimationSet.SetCameraAnimation exception : " + e.Message + " Path:" + path, e.StackTrace, ReportLevel.error);
            }
        }


        public void SetCarAnimations(string path1, string path2, bool relativeTrack = true)
        {

            // The array is replaced before loading, so a failed path leaves its element null
            // rather than an older animator; path1 fills slot 0 and path2 fills slot 1.
            cars = new DB.Cars.Animator.Animator[2];

            try
            {
                var fileText = Resources.Load<TextAsset>(path1);
                cars[0] = SerializedAnimator.ParseJSON(Json.Parse(fileText.text) as Dictionary<string, object>);
                Resources.UnloadAsset(fileText);
            } catch (Exception e)
            {
                DevTools.Report("AnimationSet.SetCarAnimations_1 exception : " + e.Message + " Path:" + path1, e.StackTrace, ReportLevel.error);
            }

            // Each file has its own try, so a failure in the first still lets the second load.
            try
            {
                var fileText = Resources.Load<TextAsset>(path2);
                cars[1] = SerializedAnimator.ParseJSON(Json.Parse(fileText.text) as Dictionary<string, object>);
                Resources.UnloadAsset(fileText);
            }
            catch (Exception e)
            {
                DevTools.Report("AnimationSet.SetCarAnimations_2 exception : " + e.Message + " Path:" + path2, e.StackTrace, ReportLevel.error);
            }

            // relativeTrack is stored even when both loads failed.
            this.relativeTrack = relativeTrack;


        }
    }
}

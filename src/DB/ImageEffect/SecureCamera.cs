using UnityEngine;
// using DB.Application.Settings; (no such namespace in this version)
using LanteTra.Images.Filter;

namespace DB.ImageEffect
{
    public class SecureCamera : MonoBehaviour
    {
        // Called by camera to apply image effect
        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            // All post-processing is handed to the SDK filter, which has to write the result into
            // dest.
            LanteTra.Images.Filter.SecureCamera.Applay(src, dest);
           
        }
    }
}

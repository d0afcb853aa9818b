/*
 * Downloads an image into an existing Texture2D, which the caller owns and keeps, and reports
 * whether it worked. Like Texture, it starts in the constructor and finishes in the per-frame
 * Update, closing itself before calling back.
 */
using System;
using UnityEngine;

namespace LanteTra.Net.Request
{
    public class TextureReplace : Request
    {
        private Action<bool> callback;
        private Texture2D targetTexture;

        public TextureReplace(string url, Texture2D targetTexture, Action<bool> callback = null)
        {
            www = new WWW(url);
            this.callback = callback;
            this.targetTexture = targetTexture;
        }

        public override void Update()
        {
            base.Update();

            if (www != null)
            {
                if (www.isDone)
                {
                    // Becomes true only when there was no download error and the image was loaded
                    // into targetTexture without an exception.
                    bool bestStatus = false;

                    try
                    {
                        if (!string.IsNullOrEmpty(www.error))
                            throw new Exception(www.error);
                        www.LoadImageIntoTexture(targetTexture);
                        bestStatus = true;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("ошибка чтения текстуры " + e.Message + "\n " + www.text + "\n");
                    }

                    Close();

                    // The callback is optional; without one the texture is still replaced.
                    if (callback != null)
                        callback(bestStatus);
                }
            }
        }
    }
}

/*
 * Downloads an image and passes it to a callback as a new Texture2D. The download starts in the
 * constructor with no queue, and RequestManager's per-frame Update finishes it. On an error the
 * callback gets null, and Close always runs before the callback.
 */
using System;
using UnityEngine;

namespace LanteTra.Net.Request
{
    public class Texture : Request
    {
        private Action<Texture2D> callback;
        public Texture(string url, Action<Texture2D> callback)
        {
            www = new WWW(url);
            Debug.Log("запускаем загрузку тексткрки " + url);
            this.callback = callback;
        }

        public override void Update()
        {
            base.Update();

            if (www != null)
            {
                if (www.isDone)
                {
                    Texture2D texture = null;
                    try
                    {
                        // A transport error is turned into an exception so it shares the logging
                        // path with a failing texture read and leaves texture null.
                        if (!string.IsNullOrEmpty(www.error))
                            throw new Exception(www.error);
                        texture = www.texture;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("ошибка чтения текстуры " + e.Message + "\n " + www.text + "\n");
                    }

                    // The request is closed first, so an exception from the callback does not
                    // leave it registered.
                    Close();

                    if (callback != null)
                        callback(texture);
                }
            }
        }
    }
}

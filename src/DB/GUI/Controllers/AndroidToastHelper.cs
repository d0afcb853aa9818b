/*
 * Shows a short Android toast from Unity code. The first ShowToast call looks up the Unity
 * player's current activity and its application context through JNI and caches them. Each call
 * then stores the text in a static field and posts ShowProcedure to the activity's UI thread,
 * which reads the field and builds and shows the Toast.
 */
using UnityEngine;
using DB;

namespace DB.GUI.Controllers
{
    static class AndroidToastHelper {

        private static AndroidJavaObject currentActivity;
        private static AndroidJavaClass unityPlayerClass;
        private static AndroidJavaObject context;

        private static bool inited;

        private static void Init()
        {
            // The lookups run only once; every later toast reuses the cached Java objects.
            if (inited) return;
            inited = true;

            unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        }

        private static string toastMessageText;

        public static void ShowToast(string toastMessageText)
        {
            Init();
            AndroidToastHelper.toastMessageText = toastMessageText;
            // Android builds and shows toasts on its UI thread, so the work is posted with
            // runOnUiThread instead of running on Unity's thread.
            currentActivity.Call("runOnUiThread",
                new AndroidJavaRunnable(ShowProcedure));
        }

        private static void ShowProcedure()
        {
            AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
            AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", toastMessageText);
            AndroidJavaObject toast =
                toastClass.CallStatic<AndroidJavaObject>("makeText", context, javaString, toastClass.GetStatic<int>("LENGTH_SHORT"));
            toast.Call("show");
        }
    }
}

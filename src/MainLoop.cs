/*
 * Unity entry component: Start pushes the Initialization environment and logs any exception
 * instead of rethrowing it; Update drives LanteTra.Application each frame with Time.deltaTime, and
 * pause and focus both feed SetFocusState.
 */
using UnityEngine;
using LanteTra;

using Screen = LanteTra.UI.Screen;
using UI = LanteTra.UI;
using Resources = UnityEngine.Resources;

public class MainLoop : MonoBehaviour {

    public MainLoop()
    {

    }

    void Start()
    {
        try
        {
            Debug.Log("Begin main loop");
            LanteTra.Environment.PushEnvironment(new DB.Environments.Initialization());
        }
        catch(System.Exception err)
        {
            Debug.LogException(err);
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Pausing counts as losing focus, resuming as gaining it.
        LanteTra.Application.SetFocusState(!pause);
    }

    void OnApplicationFocus(bool focusState)
    {
        LanteTra.Application.SetFocusState(focusState);
    }

    void Update()
    {
        LanteTra.Application.UpdateCycle(Time.deltaTime);
    }
}
